/*
 * Builds a six-oscillator FM synthesizer patch. Each oscillator has amplitude, modulation-index
 * and frequency envelopes plus a min/max frequency pair, and global settings cover algorithm,
 * feedback, tuning, duration, pan, gain and a reverb stage. The constructor registers named events
 * and binds each envelope created by the field initializers to EventHandler under a lower-case
 * prefix. Init copies the reverb fields into the shared Reverb object, and ProcessEffects then
 * runs that object over each buffer while the switch is on. CreateNewVoice gives each new FMVoice
 * a reference to this patch. Randomize walks ParameterDefinitions by position and writes new
 * values through the indexer.
 */
using System;
using System.Collections.Generic;
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.FM
{
    /// <summary>
    /// Every tunable value is a public property over a private field, tagged with PatchParameter:
    /// display name, group, sub-group, unit, type, then three numbers that Randomize later reads
    /// back as a definition's minimum and maximum. Envelope objects are created by field
    /// initializers, so they exist before the constructor body runs InitEvents.
    /// </summary>
    [SynthPatch("FMPatch", 1)]
    public class FMPatch : Patch
    {
        #region Hidden Members (synth parameters)

        // oscillator 1
        private MultiSegmentEnvelope m_osc1AmpEnvelope = new MultiSegmentEnvelope();

        /// <summary>
        /// The first attribute string, lower-cased, is the same prefix InitEvents binds this
        /// envelope under (here "osc1 amp env"). Randomize depends on that match when it builds a
        /// replacement envelope, so renaming a display name means renaming the matching event keys
        /// too.
        /// </summary>
        [PatchParameter("Osc1 Amp Env", "Oscillators 1&&2", "Osc1", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc1AmpEnvelope
        {
            get { return m_osc1AmpEnvelope; }
            set { m_osc1AmpEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc1ModIndexEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc1 Index Env", "Oscillators 1&&2", "Osc1", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc1ModIndexEnvelope
        {
            get { return m_osc1ModIndexEnvelope; }
            set { m_osc1ModIndexEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc1FreqEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc1 Freq Env", "Oscillators 1&&2", "Osc1", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc1FreqEnvelope
        {
            get { return m_osc1FreqEnvelope; }
            set { m_osc1FreqEnvelope = value; }
        }
        /// <summary>
        /// This initializer value is what the patch holds until a caller or Randomize writes the
        /// property.
        /// </summary>
        private float m_osc1MinFreq = 220;
        
        [PatchParameter("Osc1 Min Freq", "Oscillators 1&&2", "Osc1",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc1MinFreq
        {
            get { return m_osc1MinFreq; }
            set { m_osc1MinFreq = value; }
        }
        /// <summary>
        /// Randomize draws Min Freq from 10–100 and Max Freq from 100–200, so after randomizing,
        /// every oscillator's minimum is never above its maximum. Values set by hand carry no such
        /// check here.
        /// </summary>
        private float m_osc1MaxFreq = 400;
        
        [PatchParameter("Osc1 Max Freq", "Oscillators 1&&2", "Osc1",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc1MaxFreq
        {
            get { return m_osc1MaxFreq; }
            set { m_osc1MaxFreq = value; }
        }
        // oscillator 2
        private MultiSegmentEnvelope m_osc2AmpEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc2 Amp Env", "Oscillators 1&&2", "Osc2", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc2AmpEnvelope
        {
            get { return m_osc2AmpEnvelope; }
            set { m_osc2AmpEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc2ModIndexEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc2 Index Env", "Oscillators 1&&2", "Osc2", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc2ModIndexEnvelope
        {
            get { return m_osc2ModIndexEnvelope; }
            set { m_osc2ModIndexEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc2FreqEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc2 Freq Env", "Oscillators 1&&2", "Osc2", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc2FreqEnvelope
        {
            get { return m_osc2FreqEnvelope; }
            set { m_osc2FreqEnvelope = value; }
        }
        /// <summary>
        /// The oscillator 2 to 6 blocks repeat oscillator 1's layout, differing only in names,
        /// groups ("Oscillators 3&amp;&amp;4", "Oscillators 5&amp;&amp;6") and event prefixes.
        /// </summary>
        private float m_osc2MinFreq = 220;
        
        [PatchParameter("Osc2 Min Freq", "Oscillators 1&&2", "Osc2",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc2MinFreq
        {
            get { return m_osc2MinFreq; }
            set { m_osc2MinFreq = value; }
        }
        private float m_osc2MaxFreq = 400;
        
        [PatchParameter("Osc2 Max Freq", "Oscillators 1&&2", "Osc2",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc2MaxFreq
        {
            get { return m_osc2MaxFreq; }
            set { m_osc2MaxFreq = value; }
        }
        // oscillator 3
        private MultiSegmentEnvelope m_osc3AmpEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc3 Amp Env", "Oscillators 3&&4", "Osc3", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc3AmpEnvelope
        {
            get { return m_osc3AmpEnvelope; }
            set { m_osc3AmpEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc3ModIndexEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc3 Index Env", "Oscillators 3&&4", "Osc3", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc3ModIndexEnvelope
        {
            get { return m_osc3ModIndexEnvelope; }
            set { m_osc3ModIndexEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc3FreqEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc3 Freq Env", "Oscillators 3&&4", "Osc3", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc3FreqEnvelope
        {
            get { return m_osc3FreqEnvelope; }
            set { m_osc3FreqEnvelope = value; }
        }
        private float m_osc3MinFreq = 220;
        
        [PatchParameter("Osc3 Min Freq", "Oscillators 3&&4", "Osc3",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc3MinFreq
        {
            get { return m_osc3MinFreq; }
            set { m_osc3MinFreq = value; }
        }
        private float m_osc3MaxFreq = 400;
        
        [PatchParameter("Osc3 Max Freq", "Oscillators 3&&4", "Osc3",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc3MaxFreq
        {
            get { return m_osc3MaxFreq; }
            set { m_osc3MaxFreq = value; }
        }
        // oscillator 4
        private MultiSegmentEnvelope m_osc4AmpEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc4 Amp Env", "Oscillators 3&&4", "Osc4", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc4AmpEnvelope
        {
            get { return m_osc4AmpEnvelope; }
            set { m_osc4AmpEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc4ModIndexEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc4 Index Env", "Oscillators 3&&4", "Osc4", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc4ModIndexEnvelope
        {
            get { return m_osc4ModIndexEnvelope; }
            set { m_osc4ModIndexEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc4FreqEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc4 Freq Env", "Oscillators 3&&4", "Osc4", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc4FreqEnvelope
        {
            get { return m_osc4FreqEnvelope; }
            set { m_osc4FreqEnvelope = value; }
        }
        private float m_osc4MinFreq = 220;
        
        [PatchParameter("Osc4 Min Freq", "Oscillators 3&&4", "Osc4",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc4MinFreq
        {
            get { return m_osc4MinFreq; }
            set { m_osc4MinFreq = value; }
        }
        private float m_osc4MaxFreq = 400;
        
        [PatchParameter("Osc4 Max Freq", "Oscillators 3&&4", "Osc4",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc4MaxFreq
        {
            get { return m_osc4MaxFreq; }
            set { m_osc4MaxFreq = value; }
        }
        // oscillator 5
        private MultiSegmentEnvelope m_osc5AmpEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc5 Amp Env", "Oscillators 5&&6", "Osc5", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc5AmpEnvelope
        {
            get { return m_osc5AmpEnvelope; }
            set { m_osc5AmpEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc5ModIndexEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc5 Index Env", "Oscillators 5&&6", "Osc5", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc5ModIndexEnvelope
        {
            get { return m_osc5ModIndexEnvelope; }
            set { m_osc5ModIndexEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc5FreqEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc5 Freq Env", "Oscillators 5&&6", "Osc5", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc5FreqEnvelope
        {
            get { return m_osc5FreqEnvelope; }
            set { m_osc5FreqEnvelope = value; }
        }
        private float m_osc5MinFreq = 220;
        
        [PatchParameter("Osc5 Min Freq", "Oscillators 5&&6", "Osc5",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc5MinFreq
        {
            get { return m_osc5MinFreq; }
            set { m_osc5MinFreq = value; }
        }
        private float m_osc5MaxFreq = 400;
        
        [PatchParameter("Osc5 Max Freq", "Oscillators 5&&6", "Osc5",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc5MaxFreq
        {
            get { return m_osc5MaxFreq; }
            set { m_osc5MaxFreq = value; }
        }
        // oscillator 6
        private MultiSegmentEnvelope m_osc6AmpEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc6 Amp Env", "Oscillators 5&&6", "Osc6", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc6AmpEnvelope
        {
            get { return m_osc6AmpEnvelope; }
            set { m_osc6AmpEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc6ModIndexEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc6 Index Env", "Oscillators 5&&6", "Osc6", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc6ModIndexEnvelope
        {
            get { return m_osc6ModIndexEnvelope; }
            set { m_osc6ModIndexEnvelope = value; }
        }
        private MultiSegmentEnvelope m_osc6FreqEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Osc6 Freq Env", "Oscillators 5&&6", "Osc6", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope Osc6FreqEnvelope
        {
            get { return m_osc6FreqEnvelope; }
            set { m_osc6FreqEnvelope = value; }
        }
        private float m_osc6MinFreq = 220;
        
        [PatchParameter("Osc6 Min Freq", "Oscillators 5&&6", "Osc6",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc6MinFreq
        {
            get { return m_osc6MinFreq; }
            set { m_osc6MinFreq = value; }
        }
        private float m_osc6MaxFreq = 400;
        
        [PatchParameter("Osc6 Max Freq", "Oscillators 5&&6", "Osc6",
            "Hz", ParameterType.Float, 440, 0.1F, 2000)]
        public float Osc6MaxFreq
        {
            get { return m_osc6MaxFreq; }
            set { m_osc6MaxFreq = value; }
        }
        // global
        private int m_algorithm = 1;

        /// <summary>
        /// Declared as an Int from 1 to 32. Randomize uses Random.Next, whose upper bound is
        /// exclusive, so a randomized algorithm lands in 1..31.
        /// </summary>
        [PatchParameter("FM Algorithm", "Global", "FM", "[1...32]",
            ParameterType.Int, 1, 1, 32)]
        public int Algorithm
        {
            get { return m_algorithm; }
            set { m_algorithm = value; }
        }
        private MultiSegmentEnvelope m_feedbackEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Feedback Env", "Global", "FM", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope FeedbackEnvelope
        {
            get { return m_feedbackEnvelope; }
            set { m_feedbackEnvelope = value; }
        }
        /// <summary>
        /// No hardcoded override in Randomize names "Feedback Scale", so randomizing draws it
        /// across the full declared 0–100 range.
        /// </summary>
        private float m_feedbackScale = 1;

        [PatchParameter("Feedback Scale", "Global", "FM", "[1...100]",
            ParameterType.Float, 1, 0, 100)]
        public float FeedbackScale
        {
            get { return m_feedbackScale; }
            set { m_feedbackScale = value; }
        }
        private float m_mainTuning;

        /// <summary>
        /// Measured in cents, where 1200 cents make one octave, so the ±4800 range spans four
        /// octaves either way.
        /// </summary>
        [PatchParameter("MainTuning", "Global", "Global", "cents",
            ParameterType.Float, 0, -4800, 4800)]
        public float MainTuning
        {
            get { return m_mainTuning; }
            set { m_mainTuning = value; }
        }
        // overall sound duration
        private float m_duration = 2;
        
        /// <summary>
        /// GetPatchDuration starts from this value in seconds. Randomize uses the declared 0.1–15
        /// range unchanged.
        /// </summary>
        [PatchParameter("Duration", "Global", "Global", "s",
            ParameterType.Float, 2, 0.1F, 15)]
        public float Duration
        {
            get { return m_duration; }
            set { m_duration = value; }
        }

        private MultiSegmentEnvelope m_panEnvelope = new MultiSegmentEnvelope();

        [PatchParameter("Pan Env", "Global", "Global", "",
            ParameterType.Envelope, 0, 0, 60)]
        public MultiSegmentEnvelope PanEnvelope
        {
            get { return m_panEnvelope; }
            set { m_panEnvelope = value; }
        }
        /// <summary>
        /// Randomize narrows this parameter to 0.5–1 rather than the declared 0–10.
        /// </summary>
        private float m_finalGain = 1;
        
        [PatchParameter("Final Gain", "Global", "Global", "[0...10]",
            ParameterType.Float, 1, 0, 10)]
        public float FinalGain
        {
            get { return m_finalGain; }
            set { m_finalGain = value; }
        }
        // effects
        private Switch m_reverbSwitch;

        /// <summary>
        /// A ListOfValues parameter with two names. Randomize picks an index with Next(2), giving 0
        /// or 1, and writes that index through the indexer.
        /// </summary>
        [PatchParameter("Reverberation", "Effects", "Reverb", "",
            ParameterType.ListOfValues, 0, 0, 1, new string[] { "Off", "On" })]
        public Switch ReverbSwitch
        {
            get { return m_reverbSwitch; }
            set { m_reverbSwitch = value; }
        }
        /// <summary>
        /// Also feeds GetPatchDuration, but only through the copy Init stores in m_reverb.RoomSize,
        /// and only while reverb is on.
        /// </summary>
        private float m_roomSize = 1;

        [PatchParameter("RoomSize", "Effects", "Reverb", "[0...2]",
            ParameterType.Float, 1, 0, 2)]
        public float RoomSize
        {
            get { return m_roomSize; }
            set { m_roomSize = value; }
        }
        private float m_reverbDryLevel = 0.5f;

        [PatchParameter("ReverbDryLevel", "Effects", "Reverb", "[0...1]",
            ParameterType.Float, 0.5f, 0, 1)]
        public float ReverbDryLevel
        {
            get { return m_reverbDryLevel; }
            set { m_reverbDryLevel = value; }
        }
        private float m_reverbWetLevel = 0.5f;

        [PatchParameter("ReverbWetLevel", "Effects", "Reverb", "[0...1]",
            ParameterType.Float, 0.5f, 0, 1)]
        public float ReverbWetLevel
        {
            get { return m_reverbWetLevel; }
            set { m_reverbWetLevel = value; }
        }
        private float m_reverbDamping = 0.1f;

        [PatchParameter("ReverbDamping", "Effects", "Reverb", "[0...10]",
            ParameterType.Float, 0.1f, 0, 10)]
        public float ReverbDamping
        {
            get { return m_reverbDamping; }
            set { m_reverbDamping = value; }
        }
        private float m_reverbWidth = 0.5f;

        [PatchParameter("ReverbWidth", "Effects", "Reverb", "[0...1]",
            ParameterType.Float, 0.5f, 0, 1)]
        public float ReverbWidth
        {
            get { return m_reverbWidth; }
            set { m_reverbWidth = value; }
        }

        /// <summary>
        /// A single reverb instance serves the whole patch, not each voice. Its settings come from
        /// the five reverb fields only when Init runs, so later edits to those fields reach it only
        /// after Init runs again.
        /// </summary>
        private Reverb m_reverb = new Reverb();
        #endregion

        // Ctor
        public FMPatch()
        {
            // This must come after the field initializers (C# runs them before the constructor
            // body), because InitEvents calls SetEventHandler on the envelope objects they create.
            InitEvents();
        }
        
        #region Public Interface
        public override void Init()
        {
            // This class's ProcessVoiceTriggers body is empty, so here Init's work is the reverb
            // copy that follows.
            ProcessVoiceTriggers();
            // Copying all five values here is what makes the reverb match the current patch
            // fields; skipping Init leaves the Reverb with whatever values it already held.
            m_reverb.Dry = m_reverbDryLevel;
            m_reverb.Wet = m_reverbWetLevel;
            m_reverb.RoomSize = m_roomSize;
            m_reverb.Damp = m_reverbDamping;
            m_reverb.Width = m_reverbWidth;
        }
        /// <summary>
        /// Mutes the reverb only if it is switched on. With reverb off, nothing is touched, which
        /// matches ProcessEffects never having fed it.
        /// </summary>
        public override void Close()
        {
            if (m_reverbSwitch == Switch.On)
            {
                m_reverb.Mute();
            }
        }

        /// <summary>
        /// Returns true unconditionally, so this method never reports the patch as stopped.
        /// </summary>
        public override bool Playing()
        {
            // Is the synth still running
            return true;
        }
        public override void ProcessVoiceTriggers()
        {
        }

        /// <summary>
        /// The buffer is passed by ref so Process can write into it or replace it. With reverb off,
        /// the buffer comes back exactly as it went in.
        /// </summary>
        public override void ProcessEffects(ref float[] data, int channels)
        {
            // effects go here
            if (m_reverbSwitch == Switch.On)
            {
                m_reverb.Process(ref data);
            }
        }

        /// <summary>
        /// Same guard as Close. Muting is done only when the reverb has been in use.
        /// </summary>
        public override void KillEffects()
        {
            if (m_reverbSwitch == Switch.On)
            {
                m_reverb.Mute();
            }
        }

        /// <summary>
        /// Init(this) runs before the voice is returned, so every voice handed out already holds a
        /// reference to this patch.
        /// </summary>
        public override Voice CreateNewVoice()
        {
            FMVoice voice = new FMVoice();
            voice.Init(this);
            return voice;
        }
        /// <summary>
        /// The voice releases its own resources through Close. The patch keeps no list of voices,
        /// so nothing else is updated here.
        /// </summary>
        public override void ReleaseVoice(Voice voice)
        {
            voice.Close();
        }

        /// <summary>
        /// Registers 42 event keys, all starting false: 18 "new segment" and 18 "finished" keys for
        /// the oscillator envelopes, four for feedback and pan, and two patch-level keys. Each
        /// envelope key is the prefix passed to SetEventHandler below, followed by " - new segment"
        /// or " - finished".
        /// </summary>
        private void InitEvents()
        {
            m_events.Add("osc1 amp env - new segment", false);
            m_events.Add("osc1 index env - new segment", false);
            m_events.Add("osc1 freq env - new segment", false);
            m_events.Add("osc2 amp env - new segment", false);
            m_events.Add("osc2 index env - new segment", false);
            m_events.Add("osc2 freq env - new segment", false);
            m_events.Add("osc3 amp env - new segment", false);
            m_events.Add("osc3 index env - new segment", false);
            m_events.Add("osc3 freq env - new segment", false);
            m_events.Add("osc4 amp env - new segment", false);
            m_events.Add("osc4 index env - new segment", false);
            m_events.Add("osc4 freq env - new segment", false);
            m_events.Add("osc5 amp env - new segment", false);
            m_events.Add("osc5 index env - new segment", false);
            m_events.Add("osc5 freq env - new segment", false);
            m_events.Add("osc6 amp env - new segment", false);
            m_events.Add("osc6 index env - new segment", false);
            m_events.Add("osc6 freq env - new segment", false);
            // finished
            m_events.Add("osc1 amp env - finished", false);
            m_events.Add("osc1 index env - finished", false);
            m_events.Add("osc1 freq env - finished", false);
            m_events.Add("osc2 amp env - finished", false);
            m_events.Add("osc2 index env - finished", false);
            m_events.Add("osc2 freq env - finished", false);
            m_events.Add("osc3 amp env - finished", false);
            m_events.Add("osc3 index env - finished", false);
            m_events.Add("osc3 freq env - finished", false);
            m_events.Add("osc4 amp env - finished", false);
            m_events.Add("osc4 index env - finished", false);
            m_events.Add("osc4 freq env - finished", false);
            m_events.Add("osc5 amp env - finished", false);
            m_events.Add("osc5 index env - finished", false);
            m_events.Add("osc5 freq env - finished", false);
            m_events.Add("osc6 amp env - finished", false);
            m_events.Add("osc6 index env - finished", false);
            m_events.Add("osc6 freq env - finished", false);

            m_events.Add("feedback env - new segment", false);
            m_events.Add("pan env - new segment", false);
            m_events.Add("feedback env - finished", false);
            m_events.Add("pan env - finished", false);

            // These two patch-level keys have no envelope bound to them in this method.
            m_events.Add("patch - sound finished", false);
            m_events.Add("patch - start voice", false);

            // Binds only the envelope objects present at construction time. Replacing an envelope
            // through its property setter leaves the new object without this handler.
            m_osc1AmpEnvelope.SetEventHandler("osc1 amp env", EventHandler);
            m_osc1ModIndexEnvelope.SetEventHandler("osc1 index env", EventHandler);
            m_osc1FreqEnvelope.SetEventHandler("osc1 freq env", EventHandler);

            m_osc2AmpEnvelope.SetEventHandler("osc2 amp env", EventHandler);
            m_osc2ModIndexEnvelope.SetEventHandler("osc2 index env", EventHandler);
            m_osc2FreqEnvelope.SetEventHandler("osc2 freq env", EventHandler);

            m_osc3AmpEnvelope.SetEventHandler("osc3 amp env", EventHandler);
            m_osc3ModIndexEnvelope.SetEventHandler("osc3 index env", EventHandler);
            m_osc3FreqEnvelope.SetEventHandler("osc3 freq env", EventHandler);

            m_osc4AmpEnvelope.SetEventHandler("osc4 amp env", EventHandler);
            m_osc4ModIndexEnvelope.SetEventHandler("osc4 index env", EventHandler);
            m_osc4FreqEnvelope.SetEventHandler("osc4 freq env", EventHandler);

            m_osc5AmpEnvelope.SetEventHandler("osc5 amp env", EventHandler);
            m_osc5ModIndexEnvelope.SetEventHandler("osc5 index env", EventHandler);
            m_osc5FreqEnvelope.SetEventHandler("osc5 freq env", EventHandler);

            m_osc6AmpEnvelope.SetEventHandler("osc6 amp env", EventHandler);
            m_osc6ModIndexEnvelope.SetEventHandler("osc6 index env", EventHandler);
            m_osc6FreqEnvelope.SetEventHandler("osc6 freq env", EventHandler);

            // The prefixes "feedback env" and "pan env" match the event keys registered above and
            // the lower-cased names "Feedback Env" and "Pan Env" that Randomize uses.
            m_feedbackEnvelope.SetEventHandler("feedback env", EventHandler);
            m_panEnvelope.SetEventHandler("pan env", EventHandler);
        }

        /// <summary>
        /// Adds the reverb's room size, as copied in Init, to the base duration only while reverb
        /// is on. Example: Duration 2 and RoomSize 1 with reverb on gives 3; with reverb off it
        /// stays 2.
        /// </summary>
        public override float GetPatchDuration()
        {
            float duration = m_duration;

            if (m_reverbSwitch == Switch.On)
            {
                duration += m_reverb.RoomSize;
            }

            return duration;
        }

        /// <summary>
        /// Only parameters whose display name is in parameterNames change; the rest keep their
        /// values. Each definition's position in ParameterDefinitions is used as its indexer slot,
        /// so that order and the indexer's order must agree.
        /// </summary>
        public override void Randomize(List<string> parameterNames, float randomFactor)
        {
            Random myRandom = new Random();
            // Counts definitions, not matches, so it stays aligned with ParameterDefinitions'
            // positions.
            ushort index = 0;

            foreach (PatchParameter param in ParameterDefinitions)
            {
                // List.Contains uses exact, case-sensitive string equality, so a name must match
                // the display name exactly.
                if (parameterNames.Contains(param.m_name))
                {
                    if (param.m_type == ParameterType.Int)
                    {
                        // Random.Next excludes its upper bound. For FM Algorithm, Next(1, 32)
                        // yields 1 to 31.
                        this[index] = myRandom.Next((int)param.m_minValue, (int)param.m_maxValue);
                    }
                    else if (param.m_type == ParameterType.Float)
                    {
                        float minVal = param.m_minValue;
                        float maxVal = param.m_maxValue;
                        #region hardcoded fixes
                        // A substring test, so it catches all six "OscN Min Freq" parameters at
                        // once. "Max Freq" below works the same way for the six maximum
                        // frequencies.
                        if (param.m_name.Contains("Min Freq"))
                        {
                            minVal = 10; maxVal = 100;
                        }
                        if (param.m_name.Contains("Max Freq"))
                        {
                            minVal = 100; maxVal = 200;
                        }
                        if (param.m_name == "Final Gain")
                        {
                            minVal = 0.5f; maxVal = 1;
                        }
                        #endregion
                        // Linear draw between the bounds. Example for a Min Freq parameter: minVal
                        // 10, maxVal 100, NextDouble 0.3 gives 10 + 90 × 0.3 = 37.
                        this[index] = (float)(minVal + ((maxVal - minVal) * myRandom.NextDouble()));
                    }
                    else if (param.m_type == ParameterType.ListOfValues)
                    {
                        // Next(Length) returns 0 to Length - 1, a valid index into the value
                        // names. For the reverb switch with "Off" and "On", that is 0 or 1.
                        this[index] = myRandom.Next(param.m_valueNames.Length);
                    }
                    else if (param.m_type == ParameterType.Envelope)
                    {
                        #region hardcoded fixes
                        // we want to avoid dealing with too many or too few segments
                        int minNumOfSegments = 2;
                        // These bounds go to the MultiSegmentEnvelope constructor. Pan Env lowers
                        // the upper bound to 3 and keeps the lower bound at 2.
                        int maxNumOfSegments = 10;

                        // stereo panning envelope, max should be 3
                        if (param.m_name == "Pan Env")
                        { maxNumOfSegments = 3; }
                        #endregion

                        // A fresh envelope replaces the old one, which had its event handler
                        // attached in InitEvents. The new object gets the same handler; its prefix
                        // is the lower-cased display name, matching the prefixes in InitEvents.
                        MultiSegmentEnvelope envelope = new MultiSegmentEnvelope(minNumOfSegments, maxNumOfSegments);
                        envelope.SetEventHandler(param.m_name.ToLowerInvariant(), EventHandler);
                        this[index] = envelope;
                    }
                }
                // Increments for every definition, including unmatched ones, so the next pass
                // addresses the next parameter's slot.
                ++index;
            }
        }

        /// <summary>
        /// Reads array.Length / 8 doubles at byte offsets 0, 8, 16 and so on; leftover bytes that
        /// don't fill a whole double are dropped. Example: a 20-byte array gives 2 doubles from
        /// bytes 0–7 and 8–15, and the last 4 bytes are ignored. BitConverter reads in the
        /// machine's own byte order, and a null array throws when Length is read.
        /// </summary>
        public static double[] ConvertByteToDouble(byte[] array)
        {
            double[] dArray = new double[array.Length / 8];
            for (int i = 0; i < dArray.Length; ++i)
            {
                dArray[i] = BitConverter.ToDouble(array, i * 8);
            }
            return dArray;
        }
        #endregion
    }
}
