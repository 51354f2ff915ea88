/*
 * Renders one voice of an ambient sound: three looping layers and three groups of randomly timed
 * one-shot sample events, mixed to interleaved stereo. Init must run first; it sets the voice
 * length in samples from the patch duration and gathers each group's non-None sample slots. Start
 * then keys on the patch's nine envelopes, builds the layers from those lists and leaves every
 * event group unscheduled. Process calls GenerateLayers and GenerateEvents once per frame until
 * the length is reached, and IsFinished reports the end. The envelopes belong to the patch, so
 * Start and Stop change state that any other holder of that patch also sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Ambient
{
    public class AmbientVoice : Voice
    {
        public AmbientVoice()
        {

        }

        /// <summary>
        /// Init casts the patch, so any Patch that is not an AmbientPatch throws
        /// InvalidCastException there.
        /// </summary>
        AmbientPatch m_patch;
        /// <summary>
        /// One generator feeds every random draw: pan, amp, pitch and sample choice for all three
        /// groups.
        /// </summary>
        Random m_random = new Random();

        #region Overridden Inherited Methods

        public override void Init(Patch patch)
        {
            m_patch = (AmbientPatch)patch;

            // This is the voice length in frames, truncated; for example, a 10-second duration at
            // a 44100 rate gives 441000.
            m_numSamples = (int)(Settings.SampleRate * m_patch.Duration);

            // Only group 1's pan range is reordered and written back to the patch. The draws below
            // compute min + r*(max-min), which stays between the two bounds either way.
            float panMin = m_patch.Events1PanMin, panMax = m_patch.Events1PanMax;
            EnsureMinMax(ref panMin, ref panMax);
            m_patch.Events1PanMin = panMin;
            m_patch.Events1PanMax = panMax;

            m_layer1ValidSamples = new List<LayerSample>();
            m_layer2ValidSamples = new List<LayerSample>();
            m_layer3ValidSamples = new List<LayerSample>();
            m_events1ValidSamples = new List<EventSample>();
            m_events2ValidSamples = new List<EventSample>();
            m_events3ValidSamples = new List<EventSample>();

            // Event slots set to None are skipped; the group's random pick below draws
            // only from what is added here.
            if (m_patch.Events1Sample1 != EventSample.None) m_events1ValidSamples.Add(m_patch.Events1Sample1);
            if (m_patch.Events1Sample2 != EventSample.None) m_events1ValidSamples.Add(m_patch.Events1Sample2);
            if (m_patch.Events1Sample3 != EventSample.None) m_events1ValidSamples.Add(m_patch.Events1Sample3);
            if (m_patch.Events1Sample4 != EventSample.None) m_events1ValidSamples.Add(m_patch.Events1Sample4);
            if (m_patch.Events1Sample5 != EventSample.None) m_events1ValidSamples.Add(m_patch.Events1Sample5);

            if (m_patch.Events2Sample1 != EventSample.None) m_events2ValidSamples.Add(m_patch.Events2Sample1);
            if (m_patch.Events2Sample2 != EventSample.None) m_events2ValidSamples.Add(m_patch.Events2Sample2);
            if (m_patch.Events2Sample3 != EventSample.None) m_events2ValidSamples.Add(m_patch.Events2Sample3);
            if (m_patch.Events2Sample4 != EventSample.None) m_events2ValidSamples.Add(m_patch.Events2Sample4);
            if (m_patch.Events2Sample5 != EventSample.None) m_events2ValidSamples.Add(m_patch.Events2Sample5);

            if (m_patch.Events3Sample1 != EventSample.None) m_events3ValidSamples.Add(m_patch.Events3Sample1);
            if (m_patch.Events3Sample2 != EventSample.None) m_events3ValidSamples.Add(m_patch.Events3Sample2);
            if (m_patch.Events3Sample3 != EventSample.None) m_events3ValidSamples.Add(m_patch.Events3Sample3);
            if (m_patch.Events3Sample4 != EventSample.None) m_events3ValidSamples.Add(m_patch.Events3Sample4);
            if (m_patch.Events3Sample5 != EventSample.None) m_events3ValidSamples.Add(m_patch.Events3Sample5);

            // Layer slots follow the same rule, and each list keeps slot order, which is what
            // AmbientLayer receives in Start.
            if (m_patch.Layer1Sample1 != LayerSample.None)
            {
                m_layer1ValidSamples.Add(m_patch.Layer1Sample1);
            }

            if (m_patch.Layer1Sample2 != LayerSample.None)
            {
                m_layer1ValidSamples.Add(m_patch.Layer1Sample2);
            }

            if (m_patch.Layer1Sample3 != LayerSample.None)
            {
                m_layer1ValidSamples.Add(m_patch.Layer1Sample3);
            }

            if (m_patch.Layer1Sample4 != LayerSample.None)
            {
                m_layer1ValidSamples.Add(m_patch.Layer1Sample4);
            }

            if (m_patch.Layer1Sample5 != LayerSample.None)
            {
                m_layer1ValidSamples.Add(m_patch.Layer1Sample5);
            }

            if (m_patch.Layer2Sample1 != LayerSample.None)
            {
                m_layer2ValidSamples.Add(m_patch.Layer2Sample1);
            }

            if (m_patch.Layer2Sample2 != LayerSample.None)
            {
                m_layer2ValidSamples.Add(m_patch.Layer2Sample2);
            }

            if (m_patch.Layer2Sample3 != LayerSample.None)
            {
                m_layer2ValidSamples.Add(m_patch.Layer2Sample3);
            }

            if (m_patch.Layer2Sample4 != LayerSample.None)
            {
                m_layer2ValidSamples.Add(m_patch.Layer2Sample4);
            }

            if (m_patch.Layer2Sample5 != LayerSample.None)
            {
                m_layer2ValidSamples.Add(m_patch.Layer2Sample5);
            }

            if (m_patch.Layer3Sample1 != LayerSample.None)
            {
                m_layer3ValidSamples.Add(m_patch.Layer3Sample1);
            }

            if (m_patch.Layer3Sample2 != LayerSample.None)
            {
                m_layer3ValidSamples.Add(m_patch.Layer3Sample2);
            }

            if (m_patch.Layer3Sample3 != LayerSample.None)
            {
                m_layer3ValidSamples.Add(m_patch.Layer3Sample3);
            }

            if (m_patch.Layer3Sample4 != LayerSample.None)
            {
                m_layer3ValidSamples.Add(m_patch.Layer3Sample4);
            }

            if (m_patch.Layer3Sample5 != LayerSample.None)
            {
                m_layer3ValidSamples.Add(m_patch.Layer3Sample5);
            }

        }

        public override void Start(StartVoiceParams startParams)
        {
            object pitchObj;
            // Both start parameters must be present and boxed as float. Unboxing a missing (null)
            // value throws NullReferenceException, and a boxed double throws InvalidCastException.
            startParams.StartParameters.TryGetValue("Pitch", out pitchObj);
            m_startPitch = (float)pitchObj;

            object startVelObj;
            startParams.StartParameters.TryGetValue("Velocity", out startVelObj);
            m_startVelocity = (float)startVelObj;

            // Rewinds the frame counter that Process compares with m_numSamples and that
            // IsFinished reports from.
            m_index = 0;

            //optional, depends on your patch structure
            m_patch.Layer1AmpEnv.KeyOn = true;
            m_patch.Layer2AmpEnv.KeyOn = true;
            m_patch.Layer3AmpEnv.KeyOn = true;
            m_patch.Events1RateEnv.KeyOn = true;
            m_patch.Events1AmpEnv.KeyOn = true;
            m_patch.Events2RateEnv.KeyOn = true;
            m_patch.Events2AmpEnv.KeyOn = true;
            m_patch.Events3RateEnv.KeyOn = true;
            m_patch.Events3AmpEnv.KeyOn = true;

            // Every envelope gets the voice length in seconds, the same value that set
            // m_numSamples in Init; Stop sets them back to 1.0.
            m_patch.Layer1AmpEnv.Duration = m_patch.Duration;
            m_patch.Layer2AmpEnv.Duration = m_patch.Duration;
            m_patch.Layer3AmpEnv.Duration = m_patch.Duration;
            m_patch.Events1RateEnv.Duration = m_patch.Duration;
            m_patch.Events1AmpEnv.Duration = m_patch.Duration;
            m_patch.Events2RateEnv.Duration = m_patch.Duration;
            m_patch.Events2AmpEnv.Duration = m_patch.Duration;
            m_patch.Events3RateEnv.Duration = m_patch.Duration;
            m_patch.Events3AmpEnv.Duration = m_patch.Duration;

            // Layers are rebuilt on each Start from the lists filled in Init, so Init must have
            // run first.
            m_layer1 = new AmbientLayer(m_layer1ValidSamples, m_patch.Layer1XFadeTime, m_patch.Layer1AmpEnv);
            m_layer2 = new AmbientLayer(m_layer2ValidSamples, m_patch.Layer2XFadeTime, m_patch.Layer2AmpEnv);
            m_layer3 = new AmbientLayer(m_layer3ValidSamples, m_patch.Layer3XFadeTime, m_patch.Layer3AmpEnv);

            // A value of -1 marks a group as unscheduled, and the first GenerateEvents call draws
            // its first interval.
            m_nextEvents1Ticks = -1;
            m_nextEvents2Ticks = -1;
            m_nextEvents3Ticks = -1;
        }

        public override void UpdateInternals()
        {
        }

        /// <summary>
        /// Process a buffer of Voice samples
        /// </summary>
        /// <param name="offset">Number of Samples to Offset of Buffer</param>
        /// <param name="data">Data Buffer</param>
        /// <param name="channels">Number of Channels</param>
        public override void Process(uint offset, ref float[] data, int channels)
        {
            // The first offset frames are left as they are and do not advance m_index, so the
            // voice's timeline starts at frame offset. Indexing assumes two interleaved channels;
            // the channels argument is not read.
            for (int i = 0; i < offset; ++i)
            {
                data[i * 2] += 0.0f;
                data[(i * 2) + 1] += 0.0f;
            }

            // data.Length / 2 is the number of stereo frames; for example, a 1024-float buffer
            // with offset 100 renders frames 100 to 511.
            for (int x = (int)offset; x < data.Length / 2; x++)
            {
                // Within the voice length the mix is assigned, not added, so these frames take the
                // voice output in place of what the buffer held.
                if (m_index < m_numSamples)
                {
                    float layersL = 0.0f;
                    float layersR = 0.0f;
                    // Both generators tick once per frame, and GenerateEvents also ticks the six
                    // event envelopes, so they advance in step with m_index.
                    GenerateLayers(ref layersL, ref layersR);

                    float eventsL = 0.0f;
                    float eventsR = 0.0f;
                    GenerateEvents(ref eventsL, ref eventsR);

                    data[x * 2] = (eventsL + layersL) * m_patch.FinalGain;
                    data[(x * 2) + 1] = (eventsR + layersR) * m_patch.FinalGain;
                }
                else
                {
                    data[x * 2] += 0.0f; //adds 0 - does nothing, but retains code structure
                    data[(x * 2) + 1] += 0.0f;
                }

                // The counter keeps going past the end; comparing the uint counter with the int
                // m_numSamples is done as long.
                m_index++;
            }
        }

        #endregion Overridden Inherited Methods

        #region Instance Methods

        private List<LayerSample> m_layer1ValidSamples;
        private List<LayerSample> m_layer2ValidSamples;
        private List<LayerSample> m_layer3ValidSamples;

        private List<EventSample> m_events1ValidSamples;
        private List<EventSample> m_events2ValidSamples;
        private List<EventSample> m_events3ValidSamples;

        float m_startPitch;
        float m_startVelocity = 1.0f;

        AmbientLayer m_layer1;
        AmbientLayer m_layer2;
        AmbientLayer m_layer3;

        /// <summary>
        /// Swaps so that min &lt;= max; equal or already ordered values pass through unchanged.
        /// </summary>
        private void EnsureMinMax(ref float min, ref float max)
        {
            if (min > max)
            {
                float temp = min;
                min = max;
                max = temp;
            }
        }

        /// <summary>
        /// Adds each layer's output, scaled by its patch volume, onto the caller's accumulators, so
        /// they must start at zero, as Process passes them.
        /// </summary>
        private void GenerateLayers(ref float layersL, ref float layersR)
        {
            //I could also include a check of the env KeyOn, but it makes no difference
            float outL = 0.0f;
            float outR = 0.0f;
            m_layer1.Tick(ref outL, ref outR);
            layersL += outL * m_patch.Layer1Volume;
            layersR += outR * m_patch.Layer1Volume;

            // The outputs are reset before each layer, so a layer that leaves them untouched adds
            // nothing rather than the previous layer's value.
            outL = 0.0f;
            outR = 0.0f;
            m_layer2.Tick(ref outL, ref outR);
            layersL += outL * m_patch.Layer2Volume;
            layersR += outR * m_patch.Layer2Volume;

            outL = 0.0f;
            outR = 0.0f;
            m_layer3.Tick(ref outL, ref outR);
            layersL += outL * m_patch.Layer3Volume;
            layersR += outR * m_patch.Layer3Volume;
        }

        #region Events

        /// <summary>
        /// One generator per group keeps each group's interval stream separate. NextInterval's
        /// result is multiplied by the sample rate into a tick count, so it is used as seconds.
        /// </summary>
        PoissonEventGenerator m_eventsTrigger1 = new PoissonEventGenerator();
        PoissonEventGenerator m_eventsTrigger2 = new PoissonEventGenerator();
        PoissonEventGenerator m_eventsTrigger3 = new PoissonEventGenerator();

        /// <summary>
        /// These are the events playing in each group: added on trigger and dropped once Done.
        /// </summary>
        List<AmbientEvent> m_events1 = new List<AmbientEvent>();
        List<AmbientEvent> m_events2 = new List<AmbientEvent>();
        List<AmbientEvent> m_events3 = new List<AmbientEvent>();

        private void GenerateEvents(ref float eventsL, ref float eventsR)
        {
            //ajd envelopes
            float amp1 = m_patch.Events1AmpEnv.Tick();
            float amp2 = m_patch.Events2AmpEnv.Tick();
            float amp3 = m_patch.Events3AmpEnv.Tick();

            float rate1 = (float)m_patch.Events1RateEnv.Tick();
            float rate2 = (float)m_patch.Events2RateEnv.Tick();
            float rate3 = (float)m_patch.Events3RateEnv.Tick();

            //raise each rate to the fourth power
            float newRate1 = rate1 * rate1;
            // For example, an envelope value of 0.5 becomes 0.0625 and 0.1 becomes 0.0001, so low
            // settings thin events out sharply.
            newRate1 *= newRate1;
            float newRate2 = rate2 * rate2;
            newRate2 *= newRate2;
            float newRate3 = rate3 * rate3;
            newRate3 *= newRate3;

            // Each group is tested on its own, so one group reaching -1 does not reschedule the others.
            if (m_nextEvents1Ticks == -1)
            {
                // Seconds become ticks, truncated: 0.25 s at 48000 gives 12000. Any interval under
                // one sample gives 0, which fires at this same sample's check below.
                m_nextEvents1Ticks = (int)(m_eventsTrigger1.NextInterval(newRate1) * Settings.SampleRate);
            }
            if (m_nextEvents2Ticks == -1)
            {
                m_nextEvents2Ticks = (int)(m_eventsTrigger2.NextInterval(newRate2) * Settings.SampleRate);
            }
            if (m_nextEvents3Ticks == -1)
            {
                m_nextEvents3Ticks = (int)(m_eventsTrigger3.NextInterval(newRate3) * Settings.SampleRate);
            }

            // A trigger fires only when the countdown is exactly 0. A group with no valid samples
            // skips this block, drops to -1 and is rescheduled on the next sample, so it keeps
            // drawing intervals but never adds an event.
            if (m_nextEvents1Ticks == 0 && m_events1ValidSamples.Count != 0)
            {
                // A Monophonic trigger that lands while an event still plays is held, not dropped.
                // The countdown stays at 0, is set to 1 below and decremented back to 0, so the
                // test repeats every sample until the list empties.
                if (m_patch.Events1Mode == EventMode.Polyphonic ||
                  (m_patch.Events1Mode == EventMode.Monophonic && m_events1.Count == 0))
                {
                    // The draw is uniform over the patch range, with NextDouble in [0, 1): for a
                    // range of -1..1 and r = 0.25 the pan is -0.5.
                    float pan = m_patch.Events1PanMin + (float)m_random.NextDouble() * (m_patch.Events1PanMax - m_patch.Events1PanMin);

                    float amp = m_patch.Events1AmpMin + (float)m_random.NextDouble() * (m_patch.Events1AmpMax - m_patch.Events1AmpMin);

                    // Pitch is drawn in the cents that AmbientEvent expects; for example, a range
                    // of 0..1200 spans up to an octave up.
                    float pitch = m_patch.Events1PitchMin + (float)m_random.NextDouble() * (m_patch.Events1PitchMax - m_patch.Events1PitchMin);
                    // Picks one valid slot at random. Its enum value minus one is the row of
                    // AmbientPatch.EventsSampleData that the event reads, so enum values must sit
                    // one above their rows.
                    int index = (int)m_events1ValidSamples[m_random.Next(m_events1ValidSamples.Count)] - 1;

                    m_events1.Add(new AmbientEvent(index, pitch, amp, pan));

                    // The next interval uses this sample's shaped rate, so a change in the rate
                    // envelope takes effect from the following event.
                    m_nextEvents1Ticks = (int)(m_eventsTrigger1.NextInterval(newRate1) * Settings.SampleRate);

                }
                // A zero interval would be decremented to -1 and trip the unscheduled check above,
                // rescheduling the group; forcing 1 fires on the next sample instead.
                if (m_nextEvents1Ticks == 0) m_nextEvents1Ticks = 1;
            }

            // Groups 2 and 3 repeat group 1's trigger logic with their own settings, lists and
            // countdowns.
            if (m_nextEvents2Ticks == 0 && m_events2ValidSamples.Count != 0)
            {
                if (m_patch.Events2Mode == EventMode.Polyphonic ||
                  (m_patch.Events2Mode == EventMode.Monophonic && m_events2.Count == 0))
                {
                    float pan = m_patch.Events2PanMin + (float)m_random.NextDouble() * (m_patch.Events2PanMax - m_patch.Events2PanMin);

                    float amp = m_patch.Events2AmpMin + (float)m_random.NextDouble() * (m_patch.Events2AmpMax - m_patch.Events2AmpMin);

                    float pitch = m_patch.Events2PitchMin + (float)m_random.NextDouble() * (m_patch.Events2PitchMax - m_patch.Events2PitchMin);
                    int index = (int)m_events2ValidSamples[m_random.Next(m_events2ValidSamples.Count)] - 1;

                    m_events2.Add(new AmbientEvent(index, pitch, amp, pan));

                    m_nextEvents2Ticks = (int)(m_eventsTrigger2.NextInterval(newRate2) * Settings.SampleRate);

                }
                if (m_nextEvents2Ticks == 0) m_nextEvents2Ticks = 1;
            }

            if (m_nextEvents3Ticks == 0 && m_events3ValidSamples.Count != 0)
            {
                if (m_patch.Events3Mode == EventMode.Polyphonic ||
                  (m_patch.Events3Mode == EventMode.Monophonic && m_events3.Count == 0))
                {
                    float pan = m_patch.Events3PanMin + (float)m_random.NextDouble() * (m_patch.Events3PanMax - m_patch.Events3PanMin);

                    float amp = m_patch.Events3AmpMin + (float)m_random.NextDouble() * (m_patch.Events3AmpMax - m_patch.Events3AmpMin);

                    float pitch = m_patch.Events3PitchMin + (float)m_random.NextDouble() * (m_patch.Events3PitchMax - m_patch.Events3PitchMin);
                    int index = (int)m_events3ValidSamples[m_random.Next(m_events3ValidSamples.Count)] - 1;

                    m_events3.Add(new AmbientEvent(index, pitch, amp, pan));

                    m_nextEvents3Ticks = (int)(m_eventsTrigger3.NextInterval(newRate3) * Settings.SampleRate);

                }
                if (m_nextEvents3Ticks == 0) m_nextEvents3Ticks = 1;
            }

            // now that the wait-for-next-event is done, go file all the events...
            float sumEventsL = 0.0f;
            float sumEventsR = 0.0f;
            // Every active event ticks once per frame whether or not its group triggered. Tick
            // sets Done on the frame its read position reaches the end of its row.
            foreach (AmbientEvent evt in m_events1)
            {
                float evtOutL = 0.0f;
                float evtOutR = 0.0f;
                evt.Tick(ref evtOutL, ref evtOutR);
                sumEventsL += evtOutL;
                sumEventsR += evtOutR;
            }

            float evt2OutL = 0.0f;
            float evt2OutR = 0.0f;
            float sumEvent2sL = 0.0f;
            float sumEvent2sR = 0.0f;
            foreach (AmbientEvent evt in m_events2)
            {
                evt2OutL = 0.0f;
                evt2OutR = 0.0f;
                evt.Tick(ref evt2OutL, ref evt2OutR);
                sumEvent2sL += evt2OutL;
                sumEvent2sR += evt2OutR;
            }

            float evt3OutL = 0.0f;
            float evt3OutR = 0.0f;
            float sumEvent3sL = 0.0f;
            float sumEvent3sR = 0.0f;
            foreach (AmbientEvent evt in m_events3)
            {
                evt3OutL = 0.0f;
                evt3OutR = 0.0f;
                evt.Tick(ref evt3OutL, ref evt3OutR);
                sumEvent3sL += evt3OutL;
                sumEvent3sR += evt3OutR;
            }

            // Each group's sum is scaled by its amp envelope, and the three results are assigned,
            // not added, to the outputs.
            eventsL = sumEventsL * amp1 + sumEvent2sL * amp2 + sumEvent3sL * amp3;
            eventsR = sumEventsR * amp1 + sumEvent2sR * amp2 + sumEvent3sR * amp3;

            // Because the decrement comes after the trigger checks, a countdown set to N fires N
            // samples later; a value of 12000 set now fires 12000 frames on.
            m_nextEvents1Ticks--;
            m_nextEvents2Ticks--;
            m_nextEvents3Ticks--;

            // Events marked Done during this frame's Tick are removed here, which is what lets a
            // Monophonic group trigger again.
            for (int i = 0; i < m_events1.Count; i++)
            {
                if (m_events1[i].Done)
                {
                    m_events1.Remove(m_events1[i]);
                }
            }

            for (int i = 0; i < m_events2.Count; i++)
            {
                if (m_events2[i].Done)
                {
                    m_events2.Remove(m_events2[i]);
                }
            }

            for (int i = 0; i < m_events3.Count; i++)
            {
                if (m_events3[i].Done)
                {
                    m_events3.Remove(m_events3[i]);
                }
            }
        }

        #endregion

        /// <summary>
        /// Keys off all nine patch envelopes and sets their Duration back to 1.0. m_index and
        /// m_numSamples are left as they are, so Process keeps rendering until the voice length is
        /// reached.
        /// </summary>
        public override void Stop(StopVoiceParams stopParams)
        {
            m_patch.Layer1AmpEnv.KeyOn = false;
            m_patch.Layer2AmpEnv.KeyOn = false;
            m_patch.Layer3AmpEnv.KeyOn = false;
            m_patch.Events1RateEnv.KeyOn = false;
            m_patch.Events1AmpEnv.KeyOn = false;
            m_patch.Events2RateEnv.KeyOn = false;
            m_patch.Events2AmpEnv.KeyOn = false;
            m_patch.Events3RateEnv.KeyOn = false;
            m_patch.Events3AmpEnv.KeyOn = false;

            m_patch.Layer1AmpEnv.Duration = 1.0f;
            m_patch.Layer2AmpEnv.Duration = 1.0f;
            m_patch.Layer3AmpEnv.Duration = 1.0f;
            m_patch.Events1RateEnv.Duration = 1.0f;
            m_patch.Events1AmpEnv.Duration = 1.0f;
            m_patch.Events2RateEnv.Duration = 1.0f;
            m_patch.Events2AmpEnv.Duration = 1.0f;
            m_patch.Events3RateEnv.Duration = 1.0f;
            m_patch.Events3AmpEnv.Duration = 1.0f;
        }

        public override void Close()
        {
        }

        #endregion Instance Methods

        #region Member variables

        /// <summary>
        /// m_numSamples is the voice length in frames and m_index counts the frames rendered since
        /// Start. Each countdown is -1 when unscheduled and fires at 0.
        /// </summary>
        int m_numSamples;
        uint m_index;
        int m_nextEvents1Ticks;
        int m_nextEvents2Ticks;
        int m_nextEvents3Ticks;

        #endregion Member variables

        #region Properties

        /// <summary>
        /// Always reports a level of 0, whatever is rendered.
        /// </summary>
        public override float GetLevel()
        {
            return 0.0f;
        }

        public override bool IsFinished()
        {
            // The voice counts as finished one frame before the length, so a length of 441000
            // finishes from index 440999. A length of 0 gives -1, which the uint index already
            // meets, so such a voice is finished at once.
            return m_index >= m_numSamples - 1;
        }

        #endregion Properties
    }
}
