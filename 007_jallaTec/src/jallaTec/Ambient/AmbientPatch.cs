/*
 * Defines a synthesizer patch that exposes three sample layers and three event groups as editable
 * parameters, and that decodes a shared bank of embedded recordings the first time an instance is
 * built. Each parameter property only reads or writes its backing field. Each PatchParameter
 * attribute carries the name, type, numeric settings and, for list parameters, the choice names
 * that Randomize reads back through ParameterDefinitions. The constructor fills the two static
 * sample lists through BuildResources, which passes every embedded resource through
 * LoadAudioFileFromResources and files each decoded buffer in the layer or event list by its
 * SampleType. Voices come from CreateNewVoice, and Randomize rewrites chosen parameters through
 * the indexer by their position among the definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenroVik;
using zenroVik.Modules;
using cylerel.Io;
using System.IO;
using Properties = AmbientSynth.Properties;


namespace jallaTec.Ambient
{
    /// <summary>
    /// A patch with fifteen layer sample slots (five for each of three layers), plus a crossfade
    /// time, volume and amplitude envelope for each layer. It also has fifteen event sample slots
    /// (five for each of three event groups), and each group has rate and amplitude envelopes,
    /// pitch, pan and amplitude ranges and a mode. A global duration and final gain complete the
    /// set. Each instance keeps its own settings in its fields, while the decoded audio lives in
    /// the static lists that all instances share.
    /// </summary>
    [SynthPatch("AmbientPatch", 1)]
    public class AmbientPatch : Patch
    {
        /// <summary>
        /// These two lists are static, so every AmbientPatch instance shares them. A constructor
        /// call that finds them empty runs BuildResources, which appends 33 buffers to LayersSampleData and 27 to
        /// EventsSampleData. A buffer's position in a list is set only by the order of the calls in
        /// BuildResources.
        /// </summary>
        public static List<float[]> LayersSampleData = new List<float[]>();
        /// <summary>
        /// Holds the 27 event recordings in load order. That order matches the event sample names
        /// after "None" in the Events list parameters, from Park-Birds1 at index 0 through
        /// Ramen_Slurping5 at index 26.
        /// </summary>
        public static List<float[]> EventsSampleData = new List<float[]>();

        #region Fields

        /// <summary>
        /// Holds the choice for the first of five layer-1 slots, edited through Layer1Sample1 as a
        /// 34-entry list. The names in that list, after "None", run in the same order as the Layer
        /// loads in BuildResources.
        /// </summary>
        private LayerSample m_layer1Sample1;
        private LayerSample m_layer1Sample2;  
        private LayerSample m_layer1Sample3;
        private LayerSample m_layer1Sample4; 
        private LayerSample m_layer1Sample5;
        /// <summary>
        /// Crossfade time for layer 1, in the seconds unit its parameter is labelled with; every
        /// new instance starts at 5.0.
        /// </summary>
        private float m_layer1XFadeTime = 5.0f;
        /// <summary>
        /// Layer 1 volume, starting at full scale 1.0; its parameter carries the unit text
        /// "[0...1]".
        /// </summary>
        private float m_layer1Volume = 1.0f;
        /// <summary>
        /// Each instance creates its own envelope object here, so one patch's layer-1 envelope
        /// starts out separate from every other instance's. The Layer1AmpEnv setter replaces this
        /// reference with the given object rather than copying into it.
        /// </summary>
        private MultiSegmentEnvelope m_layer1AmpEnv = new MultiSegmentEnvelope();

        /// <summary>
        /// Layer 2 mirrors layer 1 field for field: five sample slots, a 5.0 second crossfade,
        /// volume 1.0 and an amplitude envelope of its own.
        /// </summary>
        private LayerSample m_layer2Sample1;  
        private LayerSample m_layer2Sample2;  
        private LayerSample m_layer2Sample3;
        private LayerSample m_layer2Sample4;
        private LayerSample m_layer2Sample5; 
        private float m_layer2XFadeTime = 5.0f;
        private float m_layer2Volume = 1.0f;
        private MultiSegmentEnvelope m_layer2AmpEnv = new MultiSegmentEnvelope();

        /// <summary>
        /// Layer 3 repeats the same layout and defaults as layers 1 and 2.
        /// </summary>
        private LayerSample m_layer3Sample1;  
        private LayerSample m_layer3Sample2;  
        private LayerSample m_layer3Sample3;
        private LayerSample m_layer3Sample4;
        private LayerSample m_layer3Sample5; 
        private float m_layer3XFadeTime = 5.0f;
        private float m_layer3Volume = 1.0f;
        private MultiSegmentEnvelope m_layer3AmpEnv = new MultiSegmentEnvelope();

        /// <summary>
        /// First of five event-group-1 slots. Its parameter offers 28 entries, "None" followed by
        /// the 27 event recordings in the order BuildResources loads them.
        /// </summary>
        private EventSample m_events1Sample1;
        private EventSample m_events1Sample2;  
        private EventSample m_events1Sample3;
        private EventSample m_events1Sample4;
        private EventSample m_events1Sample5; 
        /// <summary>
        /// Event group 1 gets a new amplitude envelope object per instance. Randomize does not edit
        /// it; it assigns a newly constructed MultiSegmentEnvelope in its place.
        /// </summary>
        private MultiSegmentEnvelope m_events1AmpEnv = new MultiSegmentEnvelope();
        /// <summary>
        /// Rate envelope for group 1, created per instance like the amplitude envelope and replaced
        /// the same way by Randomize.
        /// </summary>
        private MultiSegmentEnvelope m_events1RateEnv = new MultiSegmentEnvelope();
        /// <summary>
        /// Pitch range in cents. It defaults to the full span its parameters are declared with:
        /// -1200 to +1200 cents, one octave down to one octave up.
        /// </summary>
        private float m_events1PitchMin = -1200.0f;
        private float m_events1PitchMax = 1200.0f;
        /// <summary>
        /// Pan range, defaulting to the whole -1 to 1 span that the pan parameters declare.
        /// </summary>
        private float m_events1PanMin = -1.0f;
        private float m_events1PanMax = 1.0f;
        /// <summary>
        /// Has no initializer, so the minimum amplitude starts at 0, the float default, while the
        /// maximum below starts at 1.0.
        /// </summary>
        private float m_events1AmpMin;
        private float m_events1AmpMax = 1.0f;
        /// <summary>
        /// Starts as Polyphonic; the mode parameter lists "Monophonic" first and "Polyphonic"
        /// second.
        /// </summary>
        private EventMode m_events1Mode = EventMode.Polyphonic;

        /// <summary>
        /// Event group 2 repeats group 1's fields and defaults: five sample slots, two envelopes, a
        /// ±1200 cent pitch range, a ±1 pan range, amplitude 0 to 1 and Polyphonic mode.
        /// </summary>
        private EventSample m_events2Sample1; 
        private EventSample m_events2Sample2;  
        private EventSample m_events2Sample3;
        private EventSample m_events2Sample4; 
        private EventSample m_events2Sample5; 
        private MultiSegmentEnvelope m_events2AmpEnv = new MultiSegmentEnvelope();
        private MultiSegmentEnvelope m_events2RateEnv = new MultiSegmentEnvelope();
        private float m_events2PitchMin = -1200.0f;
        private float m_events2PitchMax = 1200.0f;
        private float m_events2PanMin = -1.0f;
        private float m_events2PanMax = 1.0f;
        private float m_events2AmpMin;
        private float m_events2AmpMax = 1.0f;
        private EventMode m_events2Mode = EventMode.Polyphonic;

        /// <summary>
        /// Event group 3 repeats the same fields and defaults as groups 1 and 2.
        /// </summary>
        private EventSample m_events3Sample1;
        private EventSample m_events3Sample2;  
        private EventSample m_events3Sample3;
        private EventSample m_events3Sample4; 
        private EventSample m_events3Sample5;
        private MultiSegmentEnvelope m_events3AmpEnv = new MultiSegmentEnvelope();
        private MultiSegmentEnvelope m_events3RateEnv = new MultiSegmentEnvelope();
        private float m_events3PitchMin = -1200.0f;
        private float m_events3PitchMax = 1200.0f;
        private float m_events3PanMin = -1.0f;
        private float m_events3PanMax = 1.0f;
        private float m_events3AmpMin;
        private float m_events3AmpMax = 1.0f;
        private EventMode m_events3Mode = EventMode.Polyphonic;

        /// <summary>
        /// Patch length in seconds, 5.0 to start. Both the Duration property and GetPatchDuration
        /// read this field, and the Duration parameter is declared with 1.0 and 30.0 as its bounds.
        /// </summary>
        private float m_duration = 5.0f;
        /// <summary>
        /// Overall gain, starting at 1.0, with a parameter labelled "[0...10]".
        /// </summary>
        private float m_finalGain = 1.0f;

        #endregion

        #region Patch Parameters

        /// <summary>
        /// Layer sample list: "None" followed by 33 recording names, 34 entries in all, which is
        /// why the range ends at 33. The same literal list is repeated on all fifteen layer sample
        /// parameters, so any change to it has to be made in every one of them.
        /// </summary>
        [PatchParameter("L1 Sample1", "Layer1", "Global", "", ParameterType.List, 0,0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer1Sample1
        {
            // Plain accessor. Neither side checks the value against the 34-entry list, so whatever
            // is stored is returned as given.
            get { return m_layer1Sample1; }
            set { m_layer1Sample1 = value; }
        }

        /// <summary>
        /// Second layer-1 slot. Its attribute repeats the full layer name list, which keeps "None"
        /// first and 34 entries in all.
        /// </summary>
        [PatchParameter("L1 Sample2", "Layer1", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer1Sample2
        {
            get { return m_layer1Sample2; }
            set { m_layer1Sample2 = value; }
        }

        /// <summary>
        /// Third layer-1 slot, with the same list and numbers as the first two.
        /// </summary>
        [PatchParameter("L1 Sample3", "Layer1", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer1Sample3
        {
            get { return m_layer1Sample3; }
            set { m_layer1Sample3 = value; }
        }

        /// <summary>
        /// Fourth layer-1 slot. Every layer slot offers the same recordings, so two slots of one
        /// layer may hold the same choice.
        /// </summary>
        [PatchParameter("L1 Sample4", "Layer1", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer1Sample4
        {
            get { return m_layer1Sample4; }
            set { m_layer1Sample4 = value; }
        }

        /// <summary>
        /// Fifth and last layer-1 slot; each layer has exactly five sample slot fields.
        /// </summary>
        [PatchParameter("L1 Sample5", "Layer1", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer1Sample5
        {
            get { return m_layer1Sample5; }
            set { m_layer1Sample5 = value; }
        }

        /// <summary>
        /// Float parameter labelled in seconds. When Randomize is asked for "L1 XFade Time" by
        /// name, it draws a new value between the definition's m_minValue and m_maxValue.
        /// </summary>
        [PatchParameter("L1 XFade Time", "Layer1", "Global", "s", ParameterType.Float, 4, 0, 10)]
        public float Layer1XFadeTime
        {
            get { return m_layer1XFadeTime; }
            set { m_layer1XFadeTime = value; }
        }

        /// <summary>
        /// Envelope parameter. The setter stores the given envelope object itself, so later changes
        /// made through that object show up here too.
        /// </summary>
        [PatchParameter("L1 Amp Env", "Layer1", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Layer1AmpEnv
        {
            get { return m_layer1AmpEnv; }
            set { m_layer1AmpEnv = value; }
        }

        /// <summary>
        /// Float volume parameter carrying the unit text "[0...1]"; the setter stores any float
        /// without clamping.
        /// </summary>
        [PatchParameter("L1 Volume", "Layer1", "Global", "[0...1]", ParameterType.Float, 1, 0, 1)]
        public float Layer1Volume
        {
            get { return m_layer1Volume; }
            set { m_layer1Volume = value; }
        }

        //-------------------------

        [PatchParameter("L2 Sample1", "Layer2", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer2Sample1
        {
            // Accessor for layer 2's first slot. All five layer-2 slots carry the same 34-entry
            // list as layer 1, grouped under "Layer2".
            get { return m_layer2Sample1; }
            set { m_layer2Sample1 = value; }
        }

        /// <summary>
        /// Second layer-2 slot; same list, same plain get and set.
        /// </summary>
        [PatchParameter("L2 Sample2", "Layer2", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer2Sample2
        {
            get { return m_layer2Sample2; }
            set { m_layer2Sample2 = value; }
        }

        /// <summary>
        /// Third layer-2 slot.
        /// </summary>
        [PatchParameter("L2 Sample3", "Layer2", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer2Sample3
        {
            get { return m_layer2Sample3; }
            set { m_layer2Sample3 = value; }
        }

        /// <summary>
        /// Fourth layer-2 slot.
        /// </summary>
        [PatchParameter("L2 Sample4", "Layer2", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer2Sample4
        {
            get { return m_layer2Sample4; }
            set { m_layer2Sample4 = value; }
        }

        /// <summary>
        /// Fifth layer-2 slot, the last sample field of layer 2.
        /// </summary>
        [PatchParameter("L2 Sample5", "Layer2", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer2Sample5
        {
            get { return m_layer2Sample5; }
            set { m_layer2Sample5 = value; }
        }

        /// <summary>
        /// Layer 2 crossfade, a Float parameter in seconds like layer 1's, backed by a field that
        /// starts at 5.0.
        /// </summary>
        [PatchParameter("L2 XFade Time", "Layer2", "Global", "s", ParameterType.Float, 4, 0, 10)]
        public float Layer2XFadeTime
        {
            get { return m_layer2XFadeTime; }
            set { m_layer2XFadeTime = value; }
        }

        /// <summary>
        /// Layer 2 amplitude envelope; the setter stores the object it is given.
        /// </summary>
        [PatchParameter("L2 Amp Env", "Layer2", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Layer2AmpEnv
        {
            get { return m_layer2AmpEnv; }
            set { m_layer2AmpEnv = value; }
        }

        /// <summary>
        /// Layer 2 volume; the field starts at 1.0.
        /// </summary>
        [PatchParameter("L2 Volume", "Layer2", "Global", "[0...1]", ParameterType.Float, 1, 0, 1)]
        public float Layer2Volume
        {
            get { return m_layer2Volume; }
            set { m_layer2Volume = value; }
        }

        //-----------------------

        [PatchParameter("L3 Sample1", "Layer3", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer3Sample1
        {
            // Accessor for layer 3's first slot; layer 3's slots are grouped under "Layer3" with
            // the same 34 names.
            get { return m_layer3Sample1; }
            set { m_layer3Sample1 = value; }
        }

        /// <summary>
        /// Second layer-3 slot.
        /// </summary>
        [PatchParameter("L3 Sample2", "Layer3", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer3Sample2
        {
            get { return m_layer3Sample2; }
            set { m_layer3Sample2 = value; }
        }

        /// <summary>
        /// Third layer-3 slot.
        /// </summary>
        [PatchParameter("L3 Sample3", "Layer3", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer3Sample3
        {
            get { return m_layer3Sample3; }
            set { m_layer3Sample3 = value; }
        }

        /// <summary>
        /// Fourth layer-3 slot.
        /// </summary>
        [PatchParameter("L3 Sample4", "Layer3", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer3Sample4
        {
            get { return m_layer3Sample4; }
            set { m_layer3Sample4 = value; }
        }

        /// <summary>
        /// Fifth layer-3 slot, the last of the fifteen layer sample parameters.
        /// </summary>
        [PatchParameter("L3 Sample5", "Layer3", "Global", "", ParameterType.List, 0, 0, 33, "None", "Park-Ambience1", "Park-Ambience2", "Park-Ambience3",
            "Park-Cicadas", "Station-Ambience1", "Station-Ambience2", "Station-Ambience3", "Station-Ambience4", "Station-Ambience5", "Station-Busy1", 
            "Station-Busy2", "Station-Busy3", "Station-Busy4", "Station-Busy5","Station-Train_Cycle","School-Ambience1", "School-Ambience2", "School-Ambience3",
            "School-BlahBlah1", "School-BlahBlah2", "School-BlahBlah3", "School-BlahBlah4", "School-BlahBlah5", "Office_Ambience1", "Office_Ambience2",
            "Office_Ambience3","Ramen_Ambience1","Ramen_Ambience2","Ramen_Ambience3","Ramen_Ambience4","Ramen_Kitchen_Ambience1","Ramen_Kitchen_Ambience2","Ramen_Kitchen_Ambience3")]
        public LayerSample Layer3Sample5
        {
            get { return m_layer3Sample5; }
            set { m_layer3Sample5 = value; }
        }

        /// <summary>
        /// Layer 3 crossfade time in seconds.
        /// </summary>
        [PatchParameter("L3 XFade Time", "Layer3", "Global", "s", ParameterType.Float, 4, 0, 10)]
        public float Layer3XFadeTime
        {
            get { return m_layer3XFadeTime; }
            set { m_layer3XFadeTime = value; }
        }

        /// <summary>
        /// Layer 3 amplitude envelope.
        /// </summary>
        [PatchParameter("L3 Amp Env", "Layer3", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Layer3AmpEnv
        {
            get { return m_layer3AmpEnv; }
            set { m_layer3AmpEnv = value; }
        }

        /// <summary>
        /// Layer 3 volume, labelled "[0...1]".
        /// </summary>
        [PatchParameter("L3 Volume", "Layer3", "Global", "[0...1]", ParameterType.Float, 1, 0, 1)]
        public float Layer3Volume
        {
            get { return m_layer3Volume; }
            set { m_layer3Volume = value; }
        }

        //--------------------

        [PatchParameter("E1 Sample1", "Events1", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events1Sample1
        {
            // Accessor for event group 1's first slot. The event lists have 28 names, so list
            // positions run from 0 ("None") to 27 ("Ramen_Slurping5").
            get { return m_events1Sample1; }
            set { m_events1Sample1 = value; }
        }

        /// <summary>
        /// Second event-1 slot, using the same 28-entry event list.
        /// </summary>
        [PatchParameter("E1 Sample2", "Events1", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events1Sample2
        {
            get { return m_events1Sample2; }
            set { m_events1Sample2 = value; }
        }

        /// <summary>
        /// Third event-1 slot.
        /// </summary>
        [PatchParameter("E1 Sample3", "Events1", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events1Sample3
        {
            get { return m_events1Sample3; }
            set { m_events1Sample3 = value; }
        }

        /// <summary>
        /// Fourth event-1 slot.
        /// </summary>
        [PatchParameter("E1 Sample4", "Events1", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events1Sample4
        {
            get { return m_events1Sample4; }
            set { m_events1Sample4 = value; }
        }

        /// <summary>
        /// Fifth event-1 slot, the last sample field of group 1.
        /// </summary>
        [PatchParameter("E1 Sample5", "Events1", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events1Sample5
        {
            get { return m_events1Sample5; }
            set { m_events1Sample5 = value; }
        }

        /// <summary>
        /// Rate envelope for group 1, declared as an Envelope parameter like the amplitude
        /// envelope, so Randomize treats both the same way.
        /// </summary>
        [PatchParameter("E1 Rate Env", "Events1", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Events1RateEnv
        {
            get { return m_events1RateEnv; }
            set { m_events1RateEnv = value; }
        }

        /// <summary>
        /// Lower pitch bound in cents, where 1200 cents is one octave; the default is the bottom of
        /// the declared span.
        /// </summary>
        [PatchParameter("E1 Pitch Min", "Events1", "Global", "cents", ParameterType.Float, -1200.0f, -1200.0f, 1200.0f)]
        public float Events1PitchMin
        {
            get { return m_events1PitchMin; }
            set { m_events1PitchMin = value; }
        }

        /// <summary>
        /// Upper pitch bound in cents, defaulting to +1200, the top of the declared span.
        /// </summary>
        [PatchParameter("E1 Pitch Max", "Events1", "Global", "cents", ParameterType.Float, 1200.0f, -1200.0f, 1200.0f)]
        public float Events1PitchMax
        {
            get { return m_events1PitchMax; }
            set { m_events1PitchMax = value; }
        }

        /// <summary>
        /// Lower pan bound, declared between -1 and 1, defaulting to -1.
        /// </summary>
        [PatchParameter("E1 Pan Min", "Events1", "Global", "", ParameterType.Float, -1, -1, 1)]
        public float Events1PanMin
        {
            get { return m_events1PanMin; }
            set { m_events1PanMin = value; }
        }

        /// <summary>
        /// Upper pan bound, declared between -1 and 1, defaulting to 1.
        /// </summary>
        [PatchParameter("E1 Pan Max", "Events1", "Global", "", ParameterType.Float, 1, -1, 1)]
        public float Events1PanMax
        {
            get { return m_events1PanMax; }
            set { m_events1PanMax = value; }
        }

        /// <summary>
        /// Lower amplitude bound, declared between 0 and 1, with a field that starts at 0.
        /// </summary>
        [PatchParameter("E1 Amp Min", "Events1", "Global", "", ParameterType.Float, 0, 0, 1)]
        public float Events1AmpMin
        {
            get { return m_events1AmpMin; }
            set { m_events1AmpMin = value; }
        }

        /// <summary>
        /// Upper amplitude bound, declared between 0 and 1, with a field that starts at 1.0.
        /// </summary>
        [PatchParameter("E1 Amp Max", "Events1", "Global", "", ParameterType.Float, 1, 0, 1)]
        public float Events1AmpMax
        {
            get { return m_events1AmpMax; }
            set { m_events1AmpMax = value; }
        }

        /// <summary>
        /// Amplitude envelope for group 1; the setter swaps in the given object.
        /// </summary>
        [PatchParameter("E1 Amp Env", "Events1", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Events1AmpEnv
        {
            get { return m_events1AmpEnv; }
            set { m_events1AmpEnv = value; }
        }

        /// <summary>
        /// Mode list with two names, so Randomize's list branch picks 0 or 1 for it.
        /// </summary>
        [PatchParameter("E1 Mode", "Events1", "Global", "", ParameterType.List, 0, 0, 1, "Monophonic", "Polyphonic")]
        public EventMode Events1Mode
        {
            get { return m_events1Mode; }
            set { m_events1Mode = value; }
        }

        //------------------

        [PatchParameter("E2 Sample1", "Events2", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events2Sample1
        {
            // Accessor for event group 2's first slot, grouped under "Events2" with the same 28
            // names.
            get { return m_events2Sample1; }
            set { m_events2Sample1 = value; }
        }

        /// <summary>
        /// Second event-2 slot.
        /// </summary>
        [PatchParameter("E2 Sample2", "Events2", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events2Sample2
        {
            get { return m_events2Sample2; }
            set { m_events2Sample2 = value; }
        }

        /// <summary>
        /// Third event-2 slot.
        /// </summary>
        [PatchParameter("E2 Sample3", "Events2", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events2Sample3
        {
            get { return m_events2Sample3; }
            set { m_events2Sample3 = value; }
        }

        /// <summary>
        /// Fourth event-2 slot.
        /// </summary>
        [PatchParameter("E2 Sample4", "Events2", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events2Sample4
        {
            get { return m_events2Sample4; }
            set { m_events2Sample4 = value; }
        }

        /// <summary>
        /// Fifth event-2 slot.
        /// </summary>
        [PatchParameter("E2 Sample5", "Events2", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events2Sample5
        {
            get { return m_events2Sample5; }
            set { m_events2Sample5 = value; }
        }

        /// <summary>
        /// Group 2 rate envelope.
        /// </summary>
        [PatchParameter("E2 Rate Env", "Events2", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Events2RateEnv
        {
            get { return m_events2RateEnv; }
            set { m_events2RateEnv = value; }
        }

        /// <summary>
        /// Group 2 lower pitch bound in cents.
        /// </summary>
        [PatchParameter("E2 Pitch Min", "Events2", "Global", "cents", ParameterType.Float, -1200.0f, -1200.0f, 1200.0f)]
        public float Events2PitchMin
        {
            get { return m_events2PitchMin; }
            set { m_events2PitchMin = value; }
        }

        /// <summary>
        /// Group 2 upper pitch bound in cents.
        /// </summary>
        [PatchParameter("E2 Pitch Max", "Events2", "Global", "cents", ParameterType.Float, 1200.0f, -1200.0f, 1200.0f)]
        public float Events2PitchMax
        {
            get { return m_events2PitchMax; }
            set { m_events2PitchMax = value; }
        }

        /// <summary>
        /// Group 2 lower pan bound.
        /// </summary>
        [PatchParameter("E2 Pan Min", "Events2", "Global", "", ParameterType.Float, -1, -1, 1)]
        public float Events2PanMin
        {
            get { return m_events2PanMin; }
            set { m_events2PanMin = value; }
        }

        /// <summary>
        /// Group 2 upper pan bound.
        /// </summary>
        [PatchParameter("E2 Pan Max", "Events2", "Global", "", ParameterType.Float, 1, -1, 1)]
        public float Events2PanMax
        {
            get { return m_events2PanMax; }
            set { m_events2PanMax = value; }
        }

        /// <summary>
        /// Group 2 lower amplitude bound.
        /// </summary>
        [PatchParameter("E2 Amp Min", "Events2", "Global", "", ParameterType.Float, 0, 0, 1)]
        public float Events2AmpMin
        {
            get { return m_events2AmpMin; }
            set { m_events2AmpMin = value; }
        }

        /// <summary>
        /// Group 2 upper amplitude bound.
        /// </summary>
        [PatchParameter("E2 Amp Max", "Events2", "Global", "", ParameterType.Float, 1, 0, 1)]
        public float Events2AmpMax
        {
            get { return m_events2AmpMax; }
            set { m_events2AmpMax = value; }
        }

        /// <summary>
        /// Group 2 amplitude envelope.
        /// </summary>
        [PatchParameter("E2 Amp Env", "Events2", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Events2AmpEnv
        {
            get { return m_events2AmpEnv; }
            set { m_events2AmpEnv = value; }
        }

        /// <summary>
        /// Group 2 mode, a two-entry list.
        /// </summary>
        [PatchParameter("E2 Mode", "Events2", "Global", "", ParameterType.List, 0, 0, 1, "Monophonic", "Polyphonic")]
        public EventMode Events2Mode
        {
            get { return m_events2Mode; }
            set { m_events2Mode = value; }
        }

        //------------------

        [PatchParameter("E3 Sample1", "Events3", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events3Sample1
        {
            // Accessor for event group 3's first slot, grouped under "Events3".
            get { return m_events3Sample1; }
            set { m_events3Sample1 = value; }
        }

        /// <summary>
        /// Second event-3 slot.
        /// </summary>
        [PatchParameter("E3 Sample2", "Events3", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events3Sample2
        {
            get { return m_events3Sample2; }
            set { m_events3Sample2 = value; }
        }

        /// <summary>
        /// Third event-3 slot.
        /// </summary>
        [PatchParameter("E3 Sample3", "Events3", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events3Sample3
        {
            get { return m_events3Sample3; }
            set { m_events3Sample3 = value; }
        }

        /// <summary>
        /// Fourth event-3 slot.
        /// </summary>
        [PatchParameter("E3 Sample4", "Events3", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5")]
        public EventSample Events3Sample4
        {
            get { return m_events3Sample4; }
            set { m_events3Sample4 = value; }
        }

        /// <summary>
        /// Fifth event-3 slot, the last of the fifteen event sample parameters.
        /// </summary>
        [PatchParameter("E3 Sample5", "Events3", "Global", "", ParameterType.List, 0, 0, 27, "None", "Park-Birds1", "Park-Birds2","Station-Train_Stop1", "Station-Train_Stop2", "Station-Train_Stop3", "School_Bell1", 
            "School_Bell2", "School-Locker1", "School-Locker2", "School-Locker3", "School-Locker4", "Office_Keyboard1", "Office_Keyboard2","Office_Keyboard3", "Office_Keyboard4", 
            "Office_Keyboard5","Office_Phone1","Office_Phone2","Office_Printer1","Office_Printer2","Office_Printer3","Office_Printer4","Ramen_Slurping1","Ramen_Slurping2","Ramen_Slurping3","Ramen_Slurping4","Ramen_Slurping5" )]
        public EventSample Events3Sample5
        {
            get { return m_events3Sample5; }
            set { m_events3Sample5 = value; }
        }

        /// <summary>
        /// Group 3 rate envelope.
        /// </summary>
        [PatchParameter("E3 Rate Env", "Events3", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Events3RateEnv
        {
            get { return m_events3RateEnv; }
            set { m_events3RateEnv = value; }
        }

        /// <summary>
        /// Group 3 lower pitch bound in cents.
        /// </summary>
        [PatchParameter("E3 Pitch Min", "Events3", "Global", "cents", ParameterType.Float, -1200.0f, -1200.0f, 1200.0f)]
        public float Events3PitchMin
        {
            get { return m_events3PitchMin; }
            set { m_events3PitchMin = value; }
        }

        /// <summary>
        /// Group 3 upper pitch bound in cents.
        /// </summary>
        [PatchParameter("E3 Pitch Max", "Events3", "Global", "cents", ParameterType.Float, 1200.0f, -1200.0f, 1200.0f)]
        public float Events3PitchMax
        {
            get { return m_events3PitchMax; }
            set { m_events3PitchMax = value; }
        }

        /// <summary>
        /// Group 3 lower pan bound.
        /// </summary>
        [PatchParameter("E3 Pan Min", "Events3", "Global", "", ParameterType.Float, -1, -1, 1)]
        public float Events3PanMin
        {
            get { return m_events3PanMin; }
            set { m_events3PanMin = value; }
        }

        /// <summary>
        /// Group 3 upper pan bound.
        /// </summary>
        [PatchParameter("E3 Pan Max", "Events3", "Global", "", ParameterType.Float, 1, -1, 1)]
        public float Events3PanMax
        {
            get { return m_events3PanMax; }
            set { m_events3PanMax = value; }
        }

        /// <summary>
        /// Group 3 lower amplitude bound.
        /// </summary>
        [PatchParameter("E3 Amp Min", "Events3", "Global", "", ParameterType.Float, 0, 0, 1)]
        public float Events3AmpMin
        {
            get { return m_events3AmpMin; }
            set { m_events3AmpMin = value; }
        }

        /// <summary>
        /// Group 3 upper amplitude bound.
        /// </summary>
        [PatchParameter("E3 Amp Max", "Events3", "Global", "", ParameterType.Float, 1, 0, 1)]
        public float Events3AmpMax
        {
            get { return m_events3AmpMax; }
            set { m_events3AmpMax = value; }
        }

        /// <summary>
        /// Group 3 amplitude envelope.
        /// </summary>
        [PatchParameter("E3 Amp Env", "Events3", "Global", "", ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Events3AmpEnv
        {
            get { return m_events3AmpEnv; }
            set { m_events3AmpEnv = value; }
        }

        /// <summary>
        /// Group 3 mode, a two-entry list.
        /// </summary>
        [PatchParameter("E3 Mode", "Events3", "Global", "", ParameterType.List, 0, 0, 1, "Monophonic", "Polyphonic")]
        public EventMode Events3Mode
        {
            get { return m_events3Mode; }
            set { m_events3Mode = value; }
        }

        //------------------

        [PatchParameter("Duration", "Global", "Global", "s", ParameterType.Float, 5.0f, 1.0f, 30.0f)]
        public float Duration
        {
            get
            {
                // Returns the same field that GetPatchDuration reports.
                return m_duration;
            }
            set
            {
                // Stores the value without clamping, so a value outside the declared 1 to 30
                // seconds is kept as given.
                m_duration = value;
            }
        }

        /// <summary>
        /// Float parameter declared with 0.0 and 10.0 as its bounds and 1.0 as the field's start
        /// value.
        /// </summary>
        [PatchParameter("Final Gain", "Global", "Global", "[0...10]", ParameterType.Float, 1.0f, 0.0f, 10.0f)]
        public float FinalGain
        {
            get { return m_finalGain; }
            set { m_finalGain = value; }
        }
       

        #endregion

        #region Construction

        /// <summary>
        /// InitEvents is empty, so construction cost is all in BuildResources. That means decoding
        /// every embedded recording, once, while the shared lists are still empty.
        /// </summary>
        public AmbientPatch()
        {
            // InitEvents has an empty body, so calling it before the resource check does no work.
            InitEvents();
            // Both lists must be empty before loading, so a second instance skips BuildResources
            // and reuses the buffers the first instance decoded. If a load throws partway, at
            // least one list may already hold buffers, and then later constructions do not retry.
            if (LayersSampleData.Count == 0 && EventsSampleData.Count == 0)
                BuildResources();
        }

        /// <summary>
        /// Loads AudioData from a Stream containing the required audio file.
        /// </summary>
        /// <param name="stream">A MemoryStream containing the file we want to load.</param>
        private void LoadAudioFileFromResources(MemoryStream stream, SampleType sampleType)
        {
            //Load in an AudioFileReader to extract the data
            cylerel.Io.AudioFileReader reader = new cylerel.Io.AudioFileReader(stream);

            //Extract the number of frames:
            uint frames = (uint)reader.FileInfo.NumFrames;

            //This computes the required length of the buffer to taken into account the number of channels:
            int bufLen = reader.GetRequiredBufferLength(frames);

            //Create and read in the buffer
            float[] buffer = new float[bufLen];
            bool hasError;
            // Requests every frame the file reports; the returned count is what the next check
            // tests.
            uint result = reader.Read(ref buffer, 0, frames, null, out hasError);

            // A zero count throws before the buffer is added and before the reader and stream are
            // closed. A failed resource therefore adds nothing to either list.
            if (result == 0)
                throw new Exception("Failed to read data");

            //Close the reader/streams
            reader.Close();
            // The stream was created in BuildResources just for this call, so it is closed here
            // once the reader is done with it.
            stream.Close();
            stream = null;

            // The SampleType chooses the list: any value other than Layer goes to
            // EventsSampleData. A buffer lands at the list's count before the call. For example,
            // park_amb_cicadas is the fourth Layer load, so it lands at LayersSampleData[3], and
            // Park-Cicadas is the fourth name after "None".
            if (sampleType == SampleType.Layer)
                LayersSampleData.Add(buffer);
            else
                EventsSampleData.Add(buffer);

        }

        /// <summary>
        /// Loads every embedded recording once, in a fixed order that interleaves layers and events
        /// by location. Within each list the position follows the call order, so the Layer calls
        /// must stay in step with the layer name lists and the Event calls with the event name
        /// lists. Inserting a call shifts every later buffer in its list.
        /// </summary>
        private void BuildResources()
        {
            // First three Layer loads, which become indices 0 to 2 and match Park-Ambience1 to
            // Park-Ambience3.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.park_amb_01), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.park_amb_02), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.park_amb_03), SampleType.Layer);
            // Event indices 0 and 1, named Park-Birds1 and Park-Birds2 in the event lists.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.park_event_bird_01), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.park_event_bird_02), SampleType.Event);
            // Layer index 3. It is loaded after the bird events but is still fourth in the layer
            // list, because only Layer calls count there.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.park_amb_cicadas), SampleType.Layer);
            // Layer indices 4 to 8, the five Station-Ambience entries.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_001), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_002), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_003), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_004), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_005), SampleType.Layer);
            // Layer indices 9 to 13, Station-Busy1 to Station-Busy5.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_busy_006), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_busy_007), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_busy_008), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_busy_009), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_busy_010), SampleType.Layer);
            // Layer index 14, Station-Train_Cycle.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_amb_train_cycle), SampleType.Layer);
            // Event indices 2 to 4, Station-Train_Stop1 to Station-Train_Stop3.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_event_trainstop_001), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_event_trainstop_002), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.station_event_trainstop_003), SampleType.Event);
            // Layer indices 15 to 17, School-Ambience1 to School-Ambience3.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_amb_001), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_amb_002), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_amb_003), SampleType.Layer);
            // Layer indices 18 to 22, School-BlahBlah1 to School-BlahBlah5.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_amb_blabla_01), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_amb_blabla_02), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_amb_blabla_03), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_amb_blabla_04), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_amb_blabla_05), SampleType.Layer);
            // Event indices 5 and 6, School_Bell1 and School_Bell2.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_event_bell_001), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_event_bell_002), SampleType.Event);
            // Event indices 7 to 10, School-Locker1 to School-Locker4.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_event_locker_001), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_event_locker_002), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_event_locker_003), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.highschool_event_locker_004), SampleType.Event);
            // Layer indices 23 to 25, Office_Ambience1 to Office_Ambience3.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_amb_001), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_amb_002), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_amb_003), SampleType.Layer);
            // Event indices 11 to 15, Office_Keyboard1 to Office_Keyboard5.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_keyboard_001), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_keyboard_002), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_keyboard_003), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_keyboard_004), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_keyboard_005), SampleType.Event);
            // Event indices 16 and 17, Office_Phone1 and Office_Phone2.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_phone_001), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_phone_002), SampleType.Event);
            // Event indices 18 to 21, Office_Printer1 to Office_Printer4.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_printer_001), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_printer_002), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_printer_003), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.office_event_printer_004), SampleType.Event);
            // Layer indices 26 to 29, Ramen_Ambience1 to Ramen_Ambience4.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_amb_001), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_amb_002), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_amb_003), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_amb_004), SampleType.Layer);
            // Layer indices 30 to 32, Ramen_Kitchen_Ambience1 to Ramen_Kitchen_Ambience3, the last
            // three layer names.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_amb_kitchen_001), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_amb_kitchen_002), SampleType.Layer);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_amb_kitchen_003), SampleType.Layer);
            // Event indices 22 to 26, Ramen_Slurping1 to Ramen_Slurping5.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_event_slurping_001), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_event_slurping_002), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_event_slurping_003), SampleType.Event);
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_event_slurping_004), SampleType.Event);
            // Last call. If no load threw, LayersSampleData now holds 33 buffers and
            // EventsSampleData holds 27.
            LoadAudioFileFromResources(new System.IO.MemoryStream(Properties.Resources.ramen_event_slurping_005), SampleType.Event);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Init only forwards to ProcessVoiceTriggers, whose body in this class is empty.
        /// </summary>
        public override void Init()
        {
            ProcessVoiceTriggers();
        }

        /// <summary>
        /// Releases nothing, so the shared sample lists stay filled after a patch is closed.
        /// </summary>
        public override void Close()
        {

        }

        /// <summary>
        /// Returns true on every call, whatever the parameters or voices.
        /// </summary>
        public override bool Playing()
        {
            return true;
        }

        /// <summary>
        /// Empty here. Because Init reaches it, any work placed in this method also runs at Init.
        /// </summary>
        public override void ProcessVoiceTriggers()
        {

        }

        /// <summary>
        /// Leaves data untouched, so this patch applies no processing of its own to the buffer it
        /// is handed.
        /// </summary>
        public override void ProcessEffects(ref float[] data, int channels)
        {

        }

        /// <summary>
        /// Empty; this class holds no effect objects.
        /// </summary>
        public override void KillEffects()
        {

        }

        /// <summary>
        /// Each call builds a separate AmbientVoice and hands it this patch instance before
        /// returning it.
        /// </summary>
        public override Voice CreateNewVoice()
        {
            AmbientVoice v = new AmbientVoice();
            v.Init(this);
            return v;
        }

        /// <summary>
        /// Closes the given voice directly; this class keeps no collection of voices to remove it
        /// from.
        /// </summary>
        public override void ReleaseVoice(Voice voice)
        {
            //This patch only has one voice, so it is closed here
            voice.Close();
        }

        /// <summary>
        /// Empty body, reached only from the constructor.
        /// </summary>
        private void InitEvents()
        {

        }

        /// <summary>
        /// Reports the current Duration value in seconds, 5.0 unless it has been changed.
        /// </summary>
        public override float GetPatchDuration()
        {
            return m_duration;
        }

        /// <summary>
        /// Randomize the named parameters of this patch.
        /// </summary>
        /// <param name="parameterNames">The names of the parameters to randomize.</param>
        /// <param name="randomFactor">Not used by this patch.</param>
        public override void Randomize(List<string> parameterNames, float randomFactor)
        {
            // Creates a new Random on each call with no fixed seed, so results are not meant to
            // repeat between calls.
            System.Random r = new System.Random();

            // Starts at the first definition's position and counts every definition as a ushort,
            // which holds positions up to 65535.
            ushort index = 0;
            // Walks the definitions in their stored order; names not in parameterNames are skipped
            // but still counted.
            foreach (PatchParameter param in this.ParameterDefinitions)
            {
                // Matches by exact m_name through List.Contains, so "E1 Pitch Min" matches but the
                // property name Events1PitchMin does not.
                if ((parameterNames.Contains(param.m_name)))
                {
                    // No parameter declared in this class is of type Integer.
                    if (param.m_type == ParameterType.Integer)
                    {
                        // Random.Next treats its upper bound as exclusive, so this branch yields
                        // values from min up to max - 1.
                        this[index] = r.Next((int)param.m_minValue, (int)param.m_maxValue);
                    }
                    else if (param.m_type == ParameterType.Float)
                    {
                        // Reads the bounds straight from the definition; the current value of the
                        // parameter plays no part in the draw.
                        float min = param.m_minValue;
                        float max = param.m_maxValue;
                        // NextDouble lies in [0, 1), so the result lies in [min, max). For
                        // example, with min -1200 and max 1200 and a draw of 0.25, the result is
                        // -1200 + 2400 × 0.25 = -600.
                        this[index] = (float)(min + ((max - min) * r.NextDouble()));
                    }
                    else if (param.m_type == ParameterType.List)
                    {
                        // Draws over every list entry, including "None" at index 0. A layer sample
                        // list has 34 entries, so the result is 0 to 33. An event sample list has
                        // 28 entries, giving 0 to 27. A mode list has two entries, giving 0 or 1.
                        this[index] = r.Next(param.m_valueNames.Length);
                    }
                    else if (param.m_type == ParameterType.Envelope)
                    {
                        // These fixed values are passed as the new envelope's segments and
                        // maxEnvTime arguments, whatever envelope the parameter held before.
                        int segments = 2;
                        int maxEnvTime = 10;

                        // Assigns a newly built envelope through the indexer, so each matched
                        // envelope parameter ends up with its own new object.
                        this[index] = new MultiSegmentEnvelope(segments, maxEnvTime);
                    }
                }

                // Incremented outside the name test, so skipped definitions still advance the
                // position that this[index] uses.
                index++;
            }
        }
        #endregion
    }
}
