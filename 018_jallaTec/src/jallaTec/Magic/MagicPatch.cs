/*
 * Holds a synthesizer patch's settings and loads the particle samples its voices draw on. Public
 * properties, each tagged with PatchParameter metadata, carry settings for bubbles, electricity,
 * wind, sample-based particles, noise sub-bands, one filter and output gain. The first instance
 * fills four static lists with float buffers decoded from 128 embedded audio resources, and every
 * later instance shares those lists. CreateNewVoice hands out MagicVoice objects bound to this
 * patch, and ReleaseVoice closes them. GetPatchDuration reports the longest of the five layer
 * durations. Randomize walks the parameter definitions in order and writes new values, by
 * position, into those whose names it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cylerel.Io;

using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Magic
{
    //------------------------------------------------------------------------------
    /// <summary>
    /// A Magic Patch test
    /// </summary>
    [SynthPatch("MagicPatch", 1)]
    public class MagicPatch : Patch
    {
        // Loaded samples
        public static List<float[]> FireSparkData = new List<float[]>();
        /// <summary>
        /// These sample lists are static, so all patch instances share them, and a constructed
        /// patch that finds them empty appends its loaded buffers to them.
        /// </summary>
        public static List<float[]> IceBreakData = new List<float[]>();
        /// <summary>
        /// Each list holds one buffer per resource, in load order, so after BuildResources
        /// RockDropData has 55 entries and RockSlideData has 15.
        /// </summary>
        public static List<float[]> RockDropData = new List<float[]>();
        public static List<float[]> RockSlideData = new List<float[]>();

        /// <summary>
        /// Decodes one resource stream into a single float array and files it under the list for
        /// type. The array length comes from GetRequiredBufferLength for the file's full frame
        /// count, so one Read call can take every frame. A read of zero frames throws before
        /// anything is closed or stored, so no empty buffer enters a list. The four type checks are
        /// independent, and a type that matches none of them leaves the decoded buffer unstored.
        /// </summary>
        private void LoadAudioFileFromResources (UnmanagedMemoryStream stream, ParticlesType type)
        {
            AudioFileReader reader = new AudioFileReader(stream);

            // Get the total number of frames in the file.
            uint framesToRead = (uint)reader.FileInfo.NumFrames;

            // Prepare the buffer that will recieve the data that will be read from the file.
            int bufferSize = reader.GetRequiredBufferLength(framesToRead);
            float[] buffer = new float[bufferSize];

            // Read the file data.
            bool endOfFileReached;
            // endOfFileReached is filled in by Read, but only framesRead is checked to decide
            // success.
            uint framesRead = reader.Read(ref buffer, 0, framesToRead, null, out endOfFileReached);

            if(framesRead == 0)
            { throw new Exception("Failed to read data"); }

            // Both the reader and the passed-in stream are closed here, so the caller must not
            // reuse the stream afterwards; assigning null only clears this method's local copy of
            // the reference.
            reader.Close();
            stream.Close();
            stream = null;

            // Decide where to send the sample.
            if(type == ParticlesType.Fire_Sparks)
            { FireSparkData.Add(buffer); }
            if(type == ParticlesType.Ice_Break)
            { IceBreakData.Add(buffer); }
            if(type == ParticlesType.Rocks_Drop)
            { RockDropData.Add(buffer); }
            if(type == ParticlesType.Rocks_Slide)
            { RockSlideData.Add(buffer); }
        }

        /// <summary>
        /// Loads every bundled particle sample in four passes, one per ParticlesType, appending in
        /// index order. Each resource name is the type prefix plus the index padded to three digits
        /// by D3: i = 7 gives fire_spark_007 and i = 32 gives fire_spark_032. The loops cover 32 +
        /// 26 + 55 + 15 = 128 resources. Each stream goes to LoadAudioFileFromResources, which
        /// closes it, so the reused stream variable only ever holds the current resource.
        /// </summary>
        private void BuildResources()
        {
            UnmanagedMemoryStream stream = null;
            // load particles data
            for (int i = 1; i <= 32; i++)
            {
                stream = MagicSynth.Properties.Resources.ResourceManager.GetStream("fire_spark_" + i.ToString("D3"));
                LoadAudioFileFromResources(stream, ParticlesType.Fire_Sparks);
            }
            for (int i = 1; i <= 26; i++)
            {
                stream = MagicSynth.Properties.Resources.ResourceManager.GetStream("ice_break_" + i.ToString("D3"));
                LoadAudioFileFromResources(stream, ParticlesType.Ice_Break);
            }
            for (int i = 1; i <= 55; i++)
            {
                stream = MagicSynth.Properties.Resources.ResourceManager.GetStream("rock_drop_" + i.ToString("D3"));
                LoadAudioFileFromResources(stream, ParticlesType.Rocks_Drop);
            }
            for (int i = 1; i <= 15; i++)
            {
                stream = MagicSynth.Properties.Resources.ResourceManager.GetStream("rock_slide_" + i.ToString("D3"));
                LoadAudioFileFromResources(stream, ParticlesType.Rocks_Slide);
            }
        }

        #region Resources

        #region bubbles

        /// <summary>
        /// Each property pairs a backing field with a PatchParameter attribute. The setters store
        /// whatever they are given without clamping, so the attribute's bounds limit a value only
        /// where other code reads them, as Randomize does through m_minValue and m_maxValue.
        /// </summary>
        [PatchParameter("Bubbles Switch", "Bubbles", "Bubbles", "", ParameterType.VALUE_LIST, 0, 0, 1, new string[] { "Off", "On" }, null)]
        public Switch BubblesSwitch
        {
            get { return m_bubblesSwitch; }
            set { m_bubblesSwitch = value; }
        }
        private Switch m_bubblesSwitch;


        /// <summary>
        /// Envelope backing fields start as default-constructed MultiSegmentEnvelope instances, so
        /// reading one before any assignment returns an object; a setter can replace it with any
        /// instance.
        /// </summary>
        [PatchParameter("Bubbles Rate Env", "Bubbles", "Bubbles", "[1..300]", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope BubblesRateEnv
        {
            get { return m_bubblesRateEnv; }
            set { m_bubblesRateEnv = value; }
        }
        private MultiSegmentEnvelope m_bubblesRateEnv = new MultiSegmentEnvelope();

        [PatchParameter("Bubbles Rising", "Bubbles", "Bubbles", "[1..300]", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope BubblesRisingEnv
        {
            get { return m_bubblesRisingEnv; }
            set { m_bubblesRisingEnv = value; }
        }
        private MultiSegmentEnvelope m_bubblesRisingEnv = new MultiSegmentEnvelope();

        /// <summary>
        /// The two radius bounds are stored and randomized independently of each other, and their
        /// defaults of 2 and 500 span the whole declared range.
        /// </summary>
        [PatchParameter("Bubbles Min Radius", "Bubbles", "Bubbles", "[2...500]", ParameterType.FLOAT, 2, 2, 500, null, null)]
        public float BubblesMinRadius
        {
            get { return m_bubblesMinRadius; }
            set { m_bubblesMinRadius = value; }
        }
        private float m_bubblesMinRadius = 2.0f;

        [PatchParameter("Bubbles Max Radius", "Bubbles", "Bubbles", "[2...500]", ParameterType.FLOAT, 500, 2, 500, null, null)]
        public float BubblesMaxRadius
        {
            get { return m_bubblesMaxRadius; }
            set { m_bubblesMaxRadius = value; }
        }
        private float m_bubblesMaxRadius = 500.0f;

        #endregion

        #region Electricity

        [PatchParameter("Elec Switch", "Electricity", "Electricity", "", ParameterType.VALUE_LIST, 0, 0, 1, new string[] { "Off", "On" }, null)]
        public Switch ElecSwitch
        {
            get { return m_elecSwitch; }
            set { m_elecSwitch = value; }
        }
        private Switch m_elecSwitch;


        [PatchParameter("Elec Tone Env", "Electricity", "Electricity", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope ElecToneEnv
        {
            get { return m_elecToneEnv; }
            set { m_elecToneEnv = value; }
        }
        private MultiSegmentEnvelope m_elecToneEnv = new MultiSegmentEnvelope();

        [PatchParameter("Elec Rate Env", "Electricity", "Electricity", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope ElecRateEnv
        {
            get { return m_elecRateEnv; }
            set { m_elecRateEnv = value; }
        }
        private MultiSegmentEnvelope m_elecRateEnv = new MultiSegmentEnvelope();
        #endregion

        #region Wind

        [PatchParameter("Wind Switch", "Wind", "Wind", "", ParameterType.VALUE_LIST, 0, 0, 1, new string[] { "Off", "On" }, null)]
        public Switch WindSwitch
        {
            get { return m_windSwitch; }
            set { m_windSwitch = value; }
        }
        private Switch m_windSwitch;


        /// <summary>
        /// WindSpeed is the only INTEGER parameter, so it is the only one randomized with
        /// Random.Next(min, max). With bounds 1 and 100 that yields 1 through 99, because Next's
        /// upper bound is exclusive.
        /// </summary>
        [PatchParameter("Wind Speed", "Wind", "Wind", "", ParameterType.INTEGER, 20, 1, 100, null, null)]
        public int WindSpeed
        {
            get { return m_windSpeed; }
            set { m_windSpeed = value; }
        }
        private int m_windSpeed = 20;

        [PatchParameter("Wind Gustiness", "Wind", "Wind", "", ParameterType.FLOAT, 0.1f, 0, 0.5f, null, null)]
        public float WindGustiness
        {
            get { return m_windGustiness; }
            set { m_windGustiness = value; }
        }
        private float m_windGustiness = 0.1f;

        [PatchParameter("Wind Variation", "Wind", "Wind", "", ParameterType.FLOAT, 0.5f, 0, 1, null, null)]
        public float WindVariation
        {
            get { return m_windVariation; }
            set { m_windVariation = value; }
        }
        private float m_windVariation = 0.5f;

        [PatchParameter("Wind Whistling", "Wind", "Wind", "", ParameterType.FLOAT, 0.25f, 0, 1, null, null)]
        public float WindWhistling
        {
            get { return m_windWhistling; }
            set { m_windWhistling = value; }
        }
        private float m_windWhistling = 0.25f;
        #endregion

        #region particles

        [PatchParameter("Particles Switch", "Particles", "Global", "", ParameterType.VALUE_LIST, 0, 0, 1, new string[] { "Off", "On" }, null)]
        public Switch ParticlesSwitch
        {
            get { return m_particlesSwitch; }
            set { m_particlesSwitch = value; }
        }
        private Switch m_particlesSwitch;

        /// <summary>
        /// The four value names match in count the four ParticlesType cases that
        /// LoadAudioFileFromResources stores, and Randomize picks an index from 0 to 3 among them.
        /// </summary>
        [PatchParameter("Particles Type", "Particles", "Global", "", ParameterType.VALUE_LIST, 0, 0, 3, new string[] { "Fire Spark", "Ice Break", "Rock Drop", "Rock Slide" }, null)]
        public ParticlesType ParticlesType
        {
            get { return m_particlesType; }
            set { m_particlesType = value; }
        }
        private ParticlesType m_particlesType = ParticlesType.Fire_Sparks;

        [PatchParameter("Particles Rate Env", "Particles", "Global", "[1..300]", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope ParticlesRateEnv
        {
            get { return m_particlesRateEnv; }
            set { m_particlesRateEnv = value; }
        }
        private MultiSegmentEnvelope m_particlesRateEnv = new MultiSegmentEnvelope();

        /// <summary>
        /// The pitch bounds are in cents, as the units argument says. The defaults of -1200 and
        /// 1200 span one octave down to one octave up.
        /// </summary>
        [PatchParameter("P Pitch Min", "Particles", "Global", "cents", ParameterType.FLOAT, -1200, -1200, 1200, null, null)]
        public float ParticlesPitchMin
        {
            get { return m_particlesPitchMin; }
            set { m_particlesPitchMin = value; }
        }
        private float m_particlesPitchMin = -1200;

        [PatchParameter("P Pitch Max", "Particles", "Global", "cents", ParameterType.FLOAT, 1200, -1200, 1200, null, null)]
        public float ParticlesPitchMax
        {
            get { return m_particlesPitchMax; }
            set { m_particlesPitchMax = value; }
        }
        private float m_particlesPitchMax = 1200;

        [PatchParameter("P Pan Variation", "Particles", "Global", "", ParameterType.FLOAT, 0.1f, 0, 1f, null, null)]
        public float ParticlesPanVariation
        {
            get { return m_particlesPanVariation; }
            set { m_particlesPanVariation = value; }
        }
        private float m_particlesPanVariation = 0.1f;

        [PatchParameter("P Amp Min", "Particles", "Global", "", ParameterType.FLOAT, 0, 0, 1f, null, null)]
        public float ParticlesAmpMin
        {
            get { return m_particlesAmpMin; }
            set { m_particlesAmpMin = value; }
        }
        private float m_particlesAmpMin = 0;

        [PatchParameter("P Amp Max", "Particles", "Global", "", ParameterType.FLOAT, 1f, 0, 1, null, null)]
        public float ParticlesAmpMax
        {
            get { return m_particlesAmpMax; }
            set { m_particlesAmpMax = value; }
        }
        private float m_particlesAmpMax = 1f;


        [PatchParameter("Particles Pan Env", "Particles", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope ParticlesPanEnv
        {
            get { return m_particlesPanEnv; }
            set { m_particlesPanEnv = value; }
        }
        private MultiSegmentEnvelope m_particlesPanEnv = new MultiSegmentEnvelope();

        [PatchParameter("Particles Amp Env", "Particles", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope ParticlesAmpEnv
        {
            get { return m_particlesAmpEnv; }
            set { m_particlesAmpEnv = value; }
        }
        private MultiSegmentEnvelope m_particlesAmpEnv = new MultiSegmentEnvelope();

        #endregion

        #region noise
        [PatchParameter("Noise Switch", "Noise Sub-bands", "Global", "", ParameterType.VALUE_LIST, 0, 0, 1, new string[] { "Off", "On" }, null)]
        public Switch NoiseSwitch
        {
            get { return m_noiseSwitch; }
            set { m_noiseSwitch = value; }
        }
        private Switch m_noiseSwitch;

        /// <summary>
        /// Two names are offered, so a randomized NoiseModel index is 0 or 1.
        /// </summary>
        [PatchParameter("Noise Model", "Noise Sub-bands", "Global", "", ParameterType.VALUE_LIST, 0, 0, 1, new string[] { "Fire1", "RockBed" }, null)]
        public NoiseModel NoiseModel
        {
            get { return m_noiseModel; }
            set { m_noiseModel = value; }
        }
        private NoiseModel m_noiseModel = NoiseModel.Fire1;

        [PatchParameter("Noise Pan Env", "Noise Sub-bands", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope NoisePanEnv
        {
            get { return m_noisePanEnv; }
            set { m_noisePanEnv = value; }
        }
        private MultiSegmentEnvelope m_noisePanEnv = new MultiSegmentEnvelope();

        [PatchParameter("Noise Amp Env", "Noise Sub-bands", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope NoiseAmpEnv
        {
            get { return m_noiseAmpEnv; }
            set { m_noiseAmpEnv = value; }
        }
        private MultiSegmentEnvelope m_noiseAmpEnv = new MultiSegmentEnvelope();
        #endregion

        #region Filters

        #region Filter1
        [PatchParameter("Filter1Switch", "Global", "Filter1", "", ParameterType.VALUE_LIST, 0, 0, 1, new string[] { "Off", "On" }, null)]
        public Switch Filter1Switch
        {
            get { return m_filter1Switch; }
            set { m_filter1Switch = value; }
        }
        private Switch m_filter1Switch;

        [PatchParameter("Filter1Mode", "Global", "Filter1", "", ParameterType.VALUE_LIST, 0, 0, 3, new string[] { "Lowpass12dB", "Lowpass24dB", "Highpass", "Bandpass" }, null)]
        public MultiModeFilter.Type Filter1Mode
        {
            get { return m_filter1Mode; }
            set { m_filter1Mode = value; }
        }
        private MultiModeFilter.Type m_filter1Mode = MultiModeFilter.Type.LOWPASS_24dB;

        /// <summary>
        /// The cutoff defaults to the top of its declared 0 to 22050 Hz range.
        /// </summary>
        [PatchParameter("Filter1Cutoff", "Global", "Filter1", "Hz", ParameterType.FLOAT, 22050, 0, 22050, null, null)]
        public float Filter1Cutoff
        {
            get { return m_filter1Cutoff; }
            set { m_filter1Cutoff = value; }
        }
        private float m_filter1Cutoff = 22050.0f;

        [PatchParameter("Filter1Q", "Global", "Filter1", "[0...4]", ParameterType.FLOAT, 1, 0, 4, null, null)]
        public float Filter1Q
        {
            get { return m_filter1Q; }
            set { m_filter1Q = value; }
        }
        private float m_filter1Q = 1.0f;
        #endregion

        #endregion

        #region global
        [PatchParameter("FinalGain", "Global", "Global", "[0...10]", ParameterType.FLOAT, 1, 0, 10, null, null)]
        public float FinalGain
        {
            get { return m_finalGain; }
            set { m_finalGain = value; }
        }
        private float m_finalGain = 1.0f;

        #endregion

        #region in each sub-wave
        [PatchParameter("Bubbles Pan Env", "Bubbles", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope BubblesPanEnv
        {
            get { return m_bubblesPanEnv; }
            set { m_bubblesPanEnv = value; }
        }
        private MultiSegmentEnvelope m_bubblesPanEnv = new MultiSegmentEnvelope();

        [PatchParameter("Bubbles Amp Env", "Bubbles", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope BubblesAmpEnv
        {
            get { return m_bubblesAmpEnv; }
            set { m_bubblesAmpEnv = value; }
        }
        private MultiSegmentEnvelope m_bubblesAmpEnv = new MultiSegmentEnvelope();

        [PatchParameter("Bubbles Final Gain", "Bubbles", "Global", "[0...10]", ParameterType.FLOAT, 1f, 0, 10, null, null)]
        public float BubblesFinalGain
        {
            get { return m_bubblesFinalGain; }
            set { m_bubblesFinalGain = value; }
        }
        private float m_bubblesFinalGain = 1f;

        /// <summary>
        /// Each layer's Duration property feeds GetPatchDuration. Its attribute offers 0.1 to 15
        /// seconds, and Randomize draws within that span.
        /// </summary>
        [PatchParameter("Bubbles Duration", "Bubbles", "Global", "s", ParameterType.FLOAT, 2f, 0.1f, 15.0f, null, null)]
        public float BubblesDuration
        {
            get { return m_bubblesDuration; }
            set { m_bubblesDuration = value; }
        }
        private float m_bubblesDuration = 2.0f;


        //electricity
        [PatchParameter("Elec Pan Env", "Electricity", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope ElecPanEnv
        {
            get { return m_elecPanEnv; }
            set { m_elecPanEnv = value; }
        }
        private MultiSegmentEnvelope m_elecPanEnv = new MultiSegmentEnvelope();

        [PatchParameter("Elec Amp Env", "Electricity", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope ElecAmpEnv
        {
            get { return m_elecAmpEnv; }
            set { m_elecAmpEnv = value; }
        }
        private MultiSegmentEnvelope m_elecAmpEnv = new MultiSegmentEnvelope();

        [PatchParameter("Elec Final Gain", "Electricity", "Global", "[0...10]", ParameterType.FLOAT, 1f, 0, 10, null, null)]
        public float ElecFinalGain
        {
            get { return m_elecFinalGain; }
            set { m_elecFinalGain = value; }
        }
        private float m_elecFinalGain = 5f;

        [PatchParameter("Elec Duration", "Electricity", "Global", "s", ParameterType.FLOAT, 2f, 0.1f, 15.0f, null, null)]
        public float ElecDuration
        {
            get { return m_elecDuration; }
            set { m_elecDuration = value; }
        }
        private float m_elecDuration = 10.0f;

        // wind
        [PatchParameter("Wind Amp Env", "Wind", "Global", "", ParameterType.ENVELOPE, 0, 0, 60, null, null)]
        public MultiSegmentEnvelope WindAmpEnv
        {
            get { return m_windAmpEnv; }
            set { m_windAmpEnv = value; }
        }
        private MultiSegmentEnvelope m_windAmpEnv = new MultiSegmentEnvelope();

        [PatchParameter("Wind Duration", "Wind", "Global", "s", ParameterType.FLOAT, 2f, 0.1f, 15.0f, null, null)]
        public float WindDuration
        {
            get { return m_windDuration; }
            set { m_windDuration = value; }
        }
        private float m_windDuration = 7.0f;

        // particles
        [PatchParameter("Particles Final Gain", "Particles", "Global", "[0...10]", ParameterType.FLOAT, 1f, 0, 10, null, null)]
        public float ParticlesFinalGain
        {
            get { return m_particlesFinalGain; }
            set { m_particlesFinalGain = value; }
        }
        private float m_particlesFinalGain = 5f;

        [PatchParameter("Particles Duration", "Particles", "Global", "s", ParameterType.FLOAT, 2f, 0.1f, 15.0f, null, null)]
        public float ParticlesDuration
        {
            get { return m_particlesDuration; }
            set { m_particlesDuration = value; }
        }
        private float m_particlesDuration = 10.0f;

        // noise
        [PatchParameter("Noise Final Gain", "Noise Sub-bands", "Global", "[0...10]", ParameterType.FLOAT, 1f, 0, 10, null, null)]
        public float NoiseFinalGain
        {
            get { return m_noiseFinalGain; }
            set { m_noiseFinalGain = value; }
        }
        private float m_noiseFinalGain = 1f;

        [PatchParameter("Noise Duration", "Noise Sub-bands", "Global", "s", ParameterType.FLOAT, 2f, 0.1f, 15.0f, null, null)]
        public float NoiseDuration
        {
            get { return m_noiseDuration; }
            set { m_noiseDuration = value; }
        }
        private float m_noiseDuration = 5.0f;

        #endregion

        #endregion
        /////////////////////////////////////////////////////////////////
        #region Constructors

        /// <summary>
        /// Constructor that loads the sample resources
        /// </summary>
        public MagicPatch() : base()
        {
            InitEvents();
            // All 128 samples are loaded once, while the shared static lists are still empty.
            if (FireSparkData.Count == 0 && IceBreakData.Count == 0 && RockDropData.Count == 0 && RockSlideData.Count == 0)
                BuildResources();
        }

        #endregion

        #region Patch Virtual Functions

        /// <summary>
        /// Init the patch
        /// </summary>
        public override void Init()
        {
            
            ProcessVoiceTriggers();
        }

        /// <summary>
        /// Close the patch and all its modules
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// Say if the patch is completely finished
        /// </summary>
        /// <returns></returns>
        public override bool Playing()
        {
            return true;
        }

        /// <summary>
        /// Create voices depending on the midi status
        /// </summary>
        public override void ProcessVoiceTriggers()
        {
        }

        /// <summary>
        /// Process the end of the chain effects of the patch
        /// </summary>
        /// <param name="data"></param>
        /// <param name="channels"></param>
        public override void ProcessEffects(ref float[] data, int channels)
        {
            
        }

        /// <summary>
        /// Kill the effects of all voices
        /// </summary>
        public override void KillEffects()
        {
            
        }

        /// <summary>
        /// Create a new Voice and return it
        /// </summary>
        /// <returns></returns>
        public override Voice CreateNewVoice()
        {
            // Each call builds a fresh MagicVoice and initializes it with this patch before
            // returning it, so the caller receives a voice already bound to the patch. No pool or
            // list of voices is kept here.
            MagicVoice voice = new MagicVoice();

            voice.Init(this);

            return voice;
        }

        /// <summary>
        /// Release a Voice
        /// </summary>
        /// <param name="voice"></param>
        public override void ReleaseVoice(Voice voice)
        {
            // Releasing only closes the voice; the patch keeps no reference to it that would need
            // removing.
            voice.Close();
        }

        #endregion

        #region Patch Events

        private void InitEvents()
        {

        }

        /// <summary>
        /// Returns the longest of the five layer durations, whether or not each layer's switch is
        /// on. With the field defaults (bubbles 2, electricity 10, particles 10, wind 7, noise 5
        /// seconds), the chain of Math.Max calls gives 10.
        /// </summary>
        public override float GetPatchDuration()
        {
            float maxDuration = (float)Math.Max(BubblesDuration, ElecDuration);
            maxDuration = (float)Math.Max(maxDuration, ParticlesDuration);
            maxDuration = (float)Math.Max(maxDuration, WindDuration);
            maxDuration = (float)Math.Max(maxDuration, NoiseDuration);

            return maxDuration;
        }

        /// <summary>
        /// Assigns random values to the parameters named in parameterNames and leaves every other
        /// parameter untouched. The index i counts every definition in ParameterDefinitions,
        /// whether it matched or not, so this[i] addresses the same position as the definition
        /// being examined. Incrementing it only for matches would write values into the wrong
        /// parameters.
        /// </summary>
        public override void Randomize(List<string> parameterNames, float randomFactor)
        {
            Random ran = new Random();

            ushort i = 0;
            foreach (PatchParameter parameter in ParameterDefinitions)
            {
                // Matching uses List.Contains on the definition's m_name, so it is exact and
                // case-sensitive, and a name that appears in no definition has no effect.
                if (parameterNames.Contains(parameter.m_name))
                {
                    if (parameter.m_type == ParameterType.INTEGER)
                    {
                        this[i] = ran.Next((int)parameter.m_minValue, (int)parameter.m_maxValue);
                    }
                    else if (parameter.m_type == ParameterType.FLOAT)
                    {
                        // FLOAT values are spread uniformly over [min, max). For example, P Pitch
                        // Min has min -1200 and max 1200, giving an offset of -1200 and a range of
                        // 2400, so a NextDouble of 0.25 gives -1200 + 600 = -600.
                        float newOffset = parameter.m_minValue;
                        float newRange = parameter.m_maxValue - newOffset;

                        this[i] = (float)(newOffset + (newRange) * ran.NextDouble());
                    }
                    else if (parameter.m_type == ParameterType.VALUE_LIST)
                    {
                        // A VALUE_LIST index is drawn from 0 to one less than the number of names:
                        // the four particle types give 0 to 3, and each Off/On switch gives 0 or
                        // 1.
                        this[i] = ran.Next(parameter.m_valueNames.Length);
                    }
                    else if (parameter.m_type == ParameterType.ENVELOPE)
                    {
                        // Envelopes ignore the attribute's bounds and are replaced by a new
                        // MultiSegmentEnvelope built from the constants 2 and 10.
                        int minValue = 2;
                        int maxValue = 10;
                        this[i] = new MultiSegmentEnvelope(minValue, maxValue);
                    }
                }
                // The increment sits outside the name check so that unmatched definitions still
                // advance the position.
                i++;
            }
        }

        #endregion
    }
}
