/*
 * Synthesizes a stream of footstep sounds for a fixed duration by replaying recorded heel and toe
 * samples. FootstepsPatch's constructor loads every surface, foot-part and variation recording
 * into a shared static table and exposes the user parameters, and CreateNewVoice builds a
 * FootstepsVoice bound to that patch. For each output frame, the voice's Process calls
 * GenerateFootsteps. That method counts down to the next step, spawns a FootstepsEvent with
 * randomized variation, pitch, level and pan, and mixes all live events. Each event reads its
 * sample lengths from the table, so the table must be built before any event is constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using zenroVik;
using cylerel.Io;

namespace jallaTec.Footsteps
{
    #region Voice
    public class FootstepsVoice : Voice
    {
        /// <summary>
        /// The sample count is fixed here from the patch's Duration. For example, 10 s at 48000 Hz
        /// gives 480000 frames, and the voice produces sound only for that many frames.
        /// </summary>
        public override void Init(Patch patch)
        {
            m_patch = (FootstepsPatch)patch;
            m_numSamples = (int)(Settings.SampleRate * m_patch.Duration);
        }

        /// <summary>
        /// The start parameters must be a Dictionary&lt;string, object&gt; holding boxed floats
        /// under both "Pitch" and "Velocity", or the unboxing casts throw. Resetting m_index
        /// restarts the voice's timeline, so IsFinished becomes false again.
        /// </summary>
        public override void Start(StartVoiceParams startParams)
        {
            object value;

            ((Dictionary<string, object>)startParams.StartParameters).TryGetValue("Pitch", out value);
            m_startPitch = (float)value;

            ((Dictionary<string, object>)startParams.StartParameters).TryGetValue("Velocity", out value);
            m_startVelocity = (float)value;

            m_index = 0;
        }

        /// <summary>
        /// Called once per output frame. It writes the summed stereo contribution of all active
        /// footstep events and advances the step countdown by one tick.
        /// </summary>
        private void GenerateFootsteps(ref float footstepsL, ref float footstepsR)
        {
            const float m_finalGain = 1.0f;

            // A countdown of zero means a step is due on this frame. The field starts at 0, so the
            // first frame after construction spawns a step immediately.
            if (m_nextFootstepTicks == 0)
            {
                int surface = (int)m_patch.Surface;

                // Next(NumVariations) yields 0 to 9, matching the zero-based variation slots
                // filled by BuildResources.
                int heelVariation = m_random.Next(FootstepsPatch.NumVariations);
                int toeVariation = m_random.Next(FootstepsPatch.NumVariations);

                float pitch = (float)m_random.NextDouble() * (m_patch.PitchMax - m_patch.PitchMin);

                // Gravel uses only the lower half of the pitch range. With PitchMin -100 and
                // PitchMax 100, the offset falls in [-100, 100) normally but in [-100, 0) on
                // gravel.
                if (m_patch.Surface == SurfaceType.Gravel)
                {
                    pitch /= 2.0f;
                }

                pitch = m_patch.PitchMin + pitch;

                const float m_panCenter = 0.5f;
                // With a pan variation of 0.1, pan lands in [0.4, 0.6). The clamp below keeps
                // larger variations inside [0, 1].
                float pan = m_panCenter + (2.0f * (float)m_random.NextDouble() - 1.0f) * m_patch.ParticlesPanVariation;

                if (pan < 0) { pan = 0; }
                if (pan > 1) { pan = 1; }

                float amp = m_patch.AmpMin + (float)m_random.NextDouble() * (m_patch.AmpMax - m_patch.AmpMin);

                // Voices always create heel-then-toe events, so the ToeHeel path in FootstepsEvent
                // is not reached from here.
                FootPartOrder footPartOrder = FootPartOrder.HeelToe;

                // Each listed movement mode replaces the random pan computed above. Only the
                // default branch keeps it.
                switch (m_patch.Movement)
                {
                    case MovementType.Center:
                        {
                            pan = 0.5f;
                            break;
                        }
                    case MovementType.LeftToRight:
                        {
                            // Pan sweeps with the voice's progress. At frame 0 pan is 1, which
                            // gives full gain to the left channel, and halfway through it is 0.5.
                            pan = 1 - (float)m_index / (m_numSamples);
                            break;
                        }
                    case MovementType.RightToLeft:
                        {
                            pan = 0 + (float)m_index / (m_numSamples);
                            break;
                        }
                    case MovementType.FirstPerson:
                        {
                            // Steps alternate feet. The right foot gets pan in (0.33, 0.43], which
                            // favours the right channel, and the left foot gets [0.57, 0.67).
                            if (m_bRightFoot)
                            {
                                pan = 0.43f - (float)m_random.NextDouble() * 0.1f;
                                m_bRightFoot = false;
                            }
                            else
                            {
                                pan = 0.57f + (float)m_random.NextDouble() * 0.1f;
                                m_bRightFoot = true;
                            }

                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                m_footsteps.Add(new FootstepsEvent(
                    surface,
                    footPartOrder,
                    heelVariation,
                    toeVariation,
                    pitch,
                    amp,
                    pan));

                // Rate is the step interval in seconds. For example, 0.5 s at 48000 Hz gives 24000
                // ticks, and a RateVariation of 10 gives deltat 2400 and a final interval in
                // [21600, 26400).
                m_nextFootstepTicks = (uint)(m_patch.Rate * Settings.SampleRate);

                int deltat = (int)(m_patch.RateVariation * (float)m_nextFootstepTicks / 100f);
                // A negative offset cast to uint relies on unchecked wraparound, so the addition
                // acts as a subtraction.
                m_nextFootstepTicks += (uint)m_random.Next(-deltat, deltat);

                // This guard prevents a zero interval, which the decrement below would wrap to
                // uint.MaxValue and so stop further steps.
                if (m_nextFootstepTicks == 0)
                {
                    m_nextFootstepTicks = 1;
                }
            }

            float stepL = 0;
            float stepR = 0;

            float fsL = 0;
            float fsR = 0;

            // Each event's Tick writes fresh values into stepL and stepR, which are reset first so
            // that finished events add nothing.
            foreach (FootstepsEvent it in m_footsteps)
            {
                stepL = 0;
                stepR = 0;

                it.Tick(ref stepL, ref stepR);

                fsL += stepL;
                fsR += stepR;
            }

            // m_finalGain is fixed at 1, so ParticlesFinalGain alone scales the mix here, before
            // Process applies its own factor of 5.
            footstepsL = fsL * m_finalGain * m_patch.ParticlesFinalGain;
            footstepsR = fsR * m_finalGain * m_patch.ParticlesFinalGain;

            m_nextFootstepTicks--;

            // Finished events are pruned after mixing, so an event contributes on its last active
            // tick before it is dropped.
            for (int j = 0; j < m_footsteps.Count; j++)
            {
                if (m_footsteps[j].Done == true)
                {
                    m_footsteps.Remove(m_footsteps[j]);
                }
            }
        }

        public override void UpdateInternals()
        {
        }

        /// <summary>
        /// Data is indexed as two interleaved channels per frame regardless of channels. Frames
        /// before offset are left as they are, and the voice's timeline starts at offset.
        /// </summary>
        public override void Process(uint offset, ref float[] data, int channels)
        {
            for (int i = 0; i < offset; i++)
            {
                data[i * 2] += 0;
                data[i * 2 + 1] += 0;
            }

            for (int i = (int)offset; i < data.Length / 2; i++)
            {
                // Once m_numSamples frames have been produced, the voice adds silence.
                if (m_index < m_numSamples)
                {
                    float fsL = 0;
                    float fsR = 0;

                    GenerateFootsteps(ref fsL, ref fsR);

                    float amp = 5.0f;
                    data[i * 2] += fsL * amp;
                    data[i * 2 + 1] += fsR * amp;

                    // The "end voice" event fires exactly once, on the final frame of the
                    // duration.
                    if (m_index == m_numSamples - 1)
                    {
                        m_patch.RaiseEvent("patch", "end voice", null);
                    }
                }
                else
                {
                    data[i * 2] += 0;
                    data[i * 2 + 1] += 0;
                }

                // m_index keeps advancing past the end, so IsFinished stays true after the last
                // frame.
                m_index++;
            }
        }

        public override void Stop(StopVoiceParams stopParams)
        {
        }

        public override void Close()
        {
        }

        public override float GetLevel()
        {
            return 0;
        }

        public override bool IsFinished()
        {
            return m_index >= m_numSamples;
        }

        #region Private Attributes

        private int m_numSamples;
        private uint m_index;

        private float m_startPitch;
        private float m_startVelocity = 1.0f;

        List<FootstepsEvent> m_footsteps = new List<FootstepsEvent>();
        uint m_nextFootstepTicks = 0;

        /// <summary>
        /// m_patch is the patch passed to this voice's Init.
        /// </summary>
        private FootstepsPatch m_patch = null;
        private static float PAN_LAW_ATTENUATION = -3; 
        private static float m_panScale =
                2f - 4f * (float)Math.Pow(10, PAN_LAW_ATTENUATION / 20d);

        #endregion

        private Random m_random = new Random();

        private bool m_bRightFoot = true;
    }
    #endregion

    /// <summary>
    /// One footstep: it plays a heel recording then a toe recording from the shared table,
    /// resampled by a pitch ratio, scaled, panned, and marked Done when finished.
    /// </summary>
    public class FootstepsEvent
    {
        #region Constants
        /// <summary>
        /// Fade-out length, counted in source-sample positions at the end of a part.
        /// </summary>
        const float m_fadeOut = 50;

        private static float PAN_LAW_ATTENUATION = -3;
        /// <summary>
        /// At -3 dB, m_panScale is 2 - 4 * 0.708 = -0.832. The gain curve s*x*x + (1-s)*x then
        /// gives 0 at x=0, 1 at x=1, and 0.708 (-3 dB) at x=0.5.
        /// </summary>
        private static float m_panScale =
                2f - 4f * (float)Math.Pow(10, PAN_LAW_ATTENUATION / 20d);
        #endregion

        #region Constructor

        /// <summary>
        /// Pitch is in cents, and m_inc is the playback step per output sample. 0 cents gives 1.0,
        /// 1200 gives 2.0, and -1200 gives 0.5. FootstepData must already hold the requested
        /// surface and variation slots.
        /// </summary>
        public FootstepsEvent(
            int surface, 
            FootPartOrder order, 
            int heelVariation, 
            int toeVariation, 
            float pitch, 
            float amp, 
            float pan)
        {
            m_inc = (float)Math.Pow(2, pitch / 1200.0f);
            m_amp = amp;
            m_pan = pan;

            m_surface = surface;
            m_heelVariation = heelVariation;
            m_toeVariation = toeVariation;

            m_sizeHeel = FootstepsPatch.FootstepData[surface, 0, heelVariation].Length;
            m_sizeToe  = FootstepsPatch.FootstepData[surface, 1, toeVariation].Length;

            m_order = order;

            if (order == FootPartOrder.HeelToe)
            {
                m_footPart = FootPart.Heel;
            }
            else if (order == FootPartOrder.ToeHeel)
            {
                m_footPart = FootPart.Toe;
            }
        }
        #endregion

        #region Methods
        
        public void Tick(ref float outL, ref float outR)
        {
            if (!m_bDone)
            {
                float index0 = 0.0f; float index1 = 0.0f;
                float fade = 1.0f;

                if (m_footPart == FootPart.Heel)
                {
                    // Reading both index and index+1 is valid because the part ends once m_index
                    // reaches size-1, which keeps index+1 within the array.
                    index0 = FootstepsPatch.FootstepData[m_surface, 0, m_heelVariation][(int)m_index];
                    index1 = FootstepsPatch.FootstepData[m_surface, 0, m_heelVariation][(int)m_index + 1];

                    if (m_order == FootPartOrder.HeelToe)
                    {
                        // The fade ramps linearly over the last 50 positions. For a heel of 1000
                        // samples, index 975 gives a fade of 25/50 = 0.5.
                        if (m_index > m_sizeHeel - m_fadeOut)
                        {
                            fade = (m_sizeHeel - m_index) / m_fadeOut;
                        }
                    } 
                }
                else
                {
                    index0 = FootstepsPatch.FootstepData[m_surface, 1, m_toeVariation][(int)m_index];
                    index1 = FootstepsPatch.FootstepData[m_surface, 1, m_toeVariation][(int)m_index + 1];

                    if (m_order == FootPartOrder.HeelToe)
                    {
                        if (m_index > m_sizeToe - m_fadeOut)
                        {
                            fade = (m_sizeToe - m_index) / m_fadeOut;
                        }
                    }
                }

                // This is linear interpolation on the fractional position. For example, index
                // 10.25 between samples 0.2 and 0.6 yields 0.3.
                float pIndex = index0 + (index1 - index0) * ((float)m_index - (int)m_index);

                // m_surfaceScaling is indexed by the surface number, so it needs one entry per
                // surface.
                pIndex *= m_amp * fade * m_surfaceScaling[m_surface];

                float left = m_pan;
                float right = 1 - m_pan;

                float leftPanGain   = m_panScale * left * left + (1 - m_panScale) * left;
                float rightPanGain  = m_panScale * right * right + (1 - m_panScale) * right;
                
                outL = pIndex * leftPanGain;
                outR = pIndex * rightPanGain;

                // m_index is fractional, so pitch shifts are achieved by stepping through the
                // recording at m_inc rather than at 1.
                m_index += m_inc;

                if (m_order == FootPartOrder.HeelToe)
                {
                    if (m_footPart == FootPart.Heel)
                    {
                        // When the heel ends, position resets to the start of the toe recording,
                        // so the toe follows with no gap.
                        if (m_index >= m_sizeHeel - 1)
                        {
                            m_index = 0;
                            m_footPart = FootPart.Toe;
                        }
                    }
                    else if (m_footPart == FootPart.Toe)
                    {
                        if (m_index >= m_sizeToe - 1)
                        {
                            m_bDone = true;
                        }
                    }
                }
                else
                {
                    if (m_footPart == FootPart.Toe)
                    {
                        // In toe-then-heel order, the event is marked done as soon as the toe
                        // ends.
                        if (m_index >= m_sizeToe - 1)
                        {
                            m_index = 0;
                            m_footPart = FootPart.Heel;
                            m_bDone = true;
                        }
                    }
                    else if (m_footPart == FootPart.Heel)
                    {
                        if (m_index >= m_sizeHeel - 1)
                        {
                            m_bDone = true;
                        }
                    }
                }
            }
            else
            {
                // A done event outputs silence until the voice removes it.
                outL = 0;
                outR = 0;
            }
        }

        #endregion

        #region Attributes

        float m_amp, m_pan, m_inc;
        private bool m_bDone;

        public bool Done
        {
            get { return m_bDone; }
            set { m_bDone = value; }
        }

        private float m_index;
        private int m_sizeHeel;
        private int m_sizeToe;

        private FootPart m_footPart;
        private int m_surface = -1;
        private int m_heelVariation = -1;
        private int m_toeVariation = -1;
        private FootPartOrder m_order = FootPartOrder.HeelToe;

        /// <summary>
        /// These are per-surface levels in SurfaceType index order. The seven entries line up with
        /// the seven Surface parameter names.
        /// </summary>
        float[] m_surfaceScaling    = new float[]{0.05f, 0.5f, 0.25f, 0.2f, 0.4f, 0.6f, 0.6f};

        #endregion
    }

    #region Patch
    [SynthPatch("FootstepsPatch", 1)]
    public class FootstepsPatch : Patch
    {
        /// <summary>
        /// Each new patch reloads all recordings into the static FootstepData, replacing the table
        /// that existing events read from.
        /// </summary>
        public FootstepsPatch()
        {
            InitEvents();
            BuildResources();
        }

        /// <summary>
        /// Decodes one in-memory audio resource fully into a float buffer and stores it in the
        /// shared table. The reader and stream are closed afterwards.
        /// </summary>
        private void LoadAudioFileFromResources(MemoryStream stream, int surface, int footpart, int variation)
        {
            AudioFileReader reader = new AudioFileReader(stream);
            uint numFrames = (uint)reader.FileInfo.NumFrames;

            int size = reader.GetRequiredBufferLength(numFrames);
            float[] temp = new float[size];

            bool done;
            uint gotFrames = reader.Read(ref temp, 0, numFrames, null, out done);
            // A recording that yields no frames aborts the load and, through BuildResources, the
            // patch constructor.
            if (gotFrames == 0)
                throw new Exception("Failed to read data");

            
            reader.Close();
            stream.Close();
            stream = null;

            FootstepData[surface, footpart, variation] = temp;
        }

        private void BuildResources()
        {
            MemoryStream stream = null;

            string[] surfaces = Enum.GetNames(typeof(SurfaceType));
            string[] footparts = Enum.GetNames(typeof(FootPart));
            
            NumSurfaces = surfaces.Length;
            NumFootParts = footparts.Length;

            // The table is shaped [surface, foot part, variation], and each cell is one recording.
            // FootstepsEvent reads part 0 as heel and part 1 as toe.
            FootstepData = new float[NumSurfaces, NumFootParts, NumVariations][];

            for (int surface = 0; surface < NumSurfaces; surface++)
            {
                for (int footpart = 0; footpart < NumFootParts; footpart++)
                {
                    // Resource names use a one-based, two-digit variation, so variation 3 maps to
                    // "_03" and slot 2. Every combination must exist as a resource.
                    for (int variation = 1; variation <= NumVariations; variation++)
                    {
                        string resourceName = "dspanime_footsteps_" +
                            surfaces[surface] + "_" + footparts[footpart] +
                            "_" + variation.ToString("D2");

                        object res = FootstepsSynth.Properties.Resources.ResourceManager.GetObject(resourceName.ToLower());
                        stream = new MemoryStream((byte[])res);

                        LoadAudioFileFromResources(stream, surface, footpart, variation - 1);
                    }
                }
            }
        }

        public static float [,,][] FootstepData = null;
        public static int NumSurfaces;
        public static int NumFootParts;
        public static int NumVariations = 10;

        /// <summary>
        /// Movement selects how GenerateFootsteps overrides the random pan of each step.
        /// </summary>
        [PatchParameter("Movement", "Footsteps", "Footsteps", "",
        ParameterType.Enumerated, (float)MovementType.Center, 0, 3, new string[] { "Center", "FirstPerson", "LeftToRight", "RightToLeft" })]

        public MovementType Movement 
        {
            get { return m_movementType; }
            set { m_movementType = value; }
        }

        /// <summary>
        /// The order of these names must match the SurfaceType values, because Surface is cast to
        /// an int index for the table and for the scaling array.
        /// </summary>
        [PatchParameter("Surface", "Footsteps", "Footsteps", "",
        ParameterType.Enumerated, 2.0f, 0, 6,
        new string[] { "Carpet", "Concrete", "Dirt", "Grass", "Gravel", "Metal", "Wood" })]

        public SurfaceType Surface 
        {
            get { return m_surfaceType; }
            set { m_surfaceType = value; }
        }

        [PatchParameter("Duration", "Footsteps", "Footsteps", "[0.5...20]", 
            ParameterType.Numeric, 10.0f, 0.5f, 20.0f)]

        public float Duration 
        {
            get { return m_duration; } 
            set { m_duration = value; } 
        }

        /// <summary>
        /// Seconds between steps, converted to sample ticks in GenerateFootsteps.
        /// </summary>
        [PatchParameter("Rate", "Footsteps", "Global", "[0.5..2]", 
        ParameterType.Numeric, 0.5f, 0.1f, 2f)]
        public float Rate
        {
            get { return m_rate; }
            set { m_rate = value; }
        }

        /// <summary>
        /// Percent of random deviation applied to each interval. It is declared Boolean, so
        /// Randomize picks an integer in [0, 50).
        /// </summary>
        [PatchParameter("Rate Variation", "Footsteps", "Global", "0..50%",
        ParameterType.Boolean, 0, 0, 50)]
        
        public int RateVariation
        {
            get { return m_rateVariation; }
            set { m_rateVariation = value; }
        }

        /// <summary>
        /// PitchMin and PitchMax bound each step's pitch offset in cents, which FootstepsEvent
        /// turns into a playback ratio.
        /// </summary>
        [PatchParameter("Pitch Min", "Footsteps", "Global", "cents",
        ParameterType.Numeric, -100, -1200, 1200)]

        public float PitchMin
        {
            get { return m_pitchMin; }
            set { m_pitchMin = value; }
        }

        [PatchParameter("Pitch Max", "Footsteps", "Global", "cents",
        ParameterType.Numeric, 100, -1200, 1200)]

        public float PitchMax
        {
            get { return m_pitchMax; }
            set { m_pitchMax = value; }
        }

        [PatchParameter("Pan Variation", "Footsteps", "Global", "",
        ParameterType.Numeric, 0.1f, 0.0f, 1.0f)]

        public float ParticlesPanVariation
        {
            get { return m_panVariation; }
            set { m_panVariation = value; }
        }

        [PatchParameter("Amp Min", "Footsteps", "Global", "",
        ParameterType.Numeric, 0.8f, 0f, 1.0f)]
        
        public float AmpMin
        {
            get { return m_ampMin; }
            set { m_ampMin = value; }
        }

        [PatchParameter("Amp Max", "Footsteps", "Global", "",
        ParameterType.Numeric, 1, 0f, 1.0f)]
        
        public float AmpMax
        {
            get { return m_ampMax; }
            set { m_ampMax = value; }
        }

        /// <summary>
        /// This gain is multiplied with the factor of 5 in Process, so the default of 5 scales the
        /// summed events by 25.
        /// </summary>
        [PatchParameter("Final Gain", "Footsteps", "Global", "[0...10]", 
        ParameterType.Numeric, 1.0f, 0.0f, 10.0f)]
        
        public float ParticlesFinalGain 
        {
            get { return m_finalGain; }
            set { m_finalGain = value; }
        }

        public override void Init()
        {
            ProcessVoiceTriggers();
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Always reports playing; voice completion is tracked by FootstepsVoice.IsFinished
        /// instead.
        /// </summary>
        public override bool Playing()
        {
            return true;
        }

        public override void ProcessVoiceTriggers()
        {
        }

        public override void ProcessEffects(ref float[] data, int channels)
        {
        }

        public override void KillEffects()
        {
        }

        public override Voice CreateNewVoice()
        {
            FootstepsVoice voice = new FootstepsVoice();
            voice.Init(this);
            return voice;
        }

        public override void ReleaseVoice(Voice voice)
        {
            voice.Close();
        }

        /// <summary>
        /// Randomizes only the named parameters. Numeric ones get a uniform float in [min, max),
        /// Boolean ones an integer in [min, max), and Enumerated ones an index into their value
        /// names.
        /// </summary>
        public override void Randomize(List<string> parameterNames, float randomFactor)
        {
            Random random = new Random();

            ushort ndx = 0;
            foreach (PatchParameter p in this.ParameterDefinitions)
            {
                if (parameterNames.Contains(p.m_name))
                {
                    if (p.m_type == ParameterType.Numeric)
                    {
                        float min = p.m_minValue;
                        float max = p.m_maxValue;
                        this[ndx] = (float)(min + (max - min) * random.NextDouble());
                    }
                    else if (p.m_type == ParameterType.Boolean)
                    {
                        this[ndx] = random.Next((int)(p.m_minValue), (int)(p.m_maxValue));
                    }
                    else if (p.m_type == ParameterType.Enumerated)
                    {
                        this[ndx] = random.Next(p.m_valueNames.Length);
                    }
                }
                // ndx advances for every definition, including skipped ones, so this[ndx] stays
                // aligned with ParameterDefinitions.
                ndx++;
            }
        }

        /// <summary>
        /// The patch length equals the Duration parameter, the same value each voice uses to size
        /// its sample count.
        /// </summary>
        public override float GetPatchDuration()
        {
            return Duration;
        }

        private void InitEvents()
        {
            m_events.Clear();
        }

        private MovementType m_movementType      = MovementType.Center;
        private SurfaceType m_surfaceType        = SurfaceType.Concrete;
        
        private float       m_duration          = 10;
        private float       m_rate              = 0.5f;
        private int         m_rateVariation     = 10;

        private float       m_finalGain         = 5;
        private float       m_pitchMin          = -100;
        private float       m_pitchMax          = 100;
        private float       m_panVariation      = 0.1f;
        private float       m_ampMin            = 0.8f;
        private float       m_ampMax            = 1;
    }

    #endregion
}
