/*
 * Enumerations naming the ambient playback modes, the two sample kinds, and the individual layer
 * and event samples, grouped by scene. The integer order of the members matters: a layer value
 * minus one selects that sample's stereo data array. Inserting or reordering members therefore
 * changes which recording each name plays.
 */
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Ambient
{
    public enum EventMode
    {
        Monophonic,
        Polyphonic
    }

    public enum SampleType
    {
        Layer,
        Event
    }

    public enum LayerSample
    {
        /// <summary>
        /// None takes value 0 and has no data array; Park_Ambience1 is 1 and reads array 0.
        /// </summary>
        None,
        Park_Ambience1,
        Park_Ambience2,
        Park_Ambience3,
        Park_Cicadas,

        Station_Ambience1,
        Station_Ambience2,
        Station_Ambience3,
        Station_Ambience4,
        Station_Ambience5,
        Station_Busy1,
        Station_Busy2,
        Station_Busy3,
        Station_Busy4, 
        Station_Busy5,
        Station_Train_Cycle,

        School_Ambience1,
        School_Ambience2,
        School_Ambience3,
        School_BlahBlah1,
        School_BlahBlah2,
        School_BlahBlah3,
        School_BlahBlah4,
        School_BlahBlah5,

        Office_Ambience1,
        Office_Ambience2,
        Office_Ambience3,

        Ramen_Ambience1,
        Ramen_Ambience2,
        Ramen_Ambience3,
        Ramen_Ambience4,
        Ramen_Kitchen_Ambience1,
        Ramen_Kitchen_Ambience2,
        /// <summary>
        /// As the last member, value 33 reads array 32.
        /// </summary>
        Ramen_Kitchen_Ambience3
    }

    public enum EventSample
    {
        /// <summary>
        /// None likewise occupies value 0, ahead of the event samples.
        /// </summary>
        None,
        Park_Birds1,
        Park_Birds2,

        Station_Train_Stop1,
        Station_Train_Stop2,
        Station_Train_Stop3,

        School_Bell1,
        School_Bell2,
        School_Locker1,
        School_Locker2,
        School_Locker3,
        School_Locker4,

        Office_Keyboard1,
        Office_Keyboard2,
        Office_Keyboard3,
        Office_Keyboard4,
        Office_Keyboard5,
        Office_Phone1,
        Office_Phone2,
        Office_Printer1,
        Office_Printer2,
        Office_Printer3,
        Office_Printer4,

        Ramen_Slurping1,
        Ramen_Slurping2,
        Ramen_Slurping3,
        Ramen_Slurping4,
        Ramen_Slurping5
    }
}
