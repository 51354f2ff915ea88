/*
 * Renders one note of a patch-driven synthesizer voice into an interleaved stereo buffer. Init
 * builds the sound sources from the patch once: four wavetable or noise oscillators, a modal
 * resonator with seeded random modes, an optional sample oscillator, four multimode filters, seven
 * envelopes and two LFOs. Start reads pitch and velocity, retriggers the LFOs and envelopes, and
 * caches per-destination modulation depths from a fresh modulation matrix, so Init must run before
 * Start and Start before Process. Process then, per frame, combines patch values with envelope and
 * LFO modulation, filters the oscillator, modal and sample paths, and applies amp, waveshaping,
 * pan and a sample-and-hold downsampler before adding into the buffer. Stop releases the
 * envelopes, and IsFinished reports when the amp envelope is idle.
 */
using System;
using System.Collections.Generic;
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Analog1
{
    /// <summary>
    /// A Voice that creates or clones every module it uses in Init, so its oscillator phases,
    /// filter states and envelope stages advance apart from other voices, while the patch values it
    /// reads stay shared through m_patch.
    /// </summary>
    public class Analog1Voice : Voice
    {
        #region State parameters

        #region Patch
        /// <summary>
        /// Set in Init and read again on every frame by Process, so later changes to this patch
        /// object reach the running voice, except for the structural choices fixed in Init, such as
        /// which modules were built, the filter modes and the modal modes.
        /// </summary>
        private Analog1Patch m_patch = null;
        #endregion

        #region General
        /// <summary>
        /// Indexed by oscillator slot 0 to 3; a slot whose shape is Noise stays null here and uses
        /// m_noise instead.
        /// </summary>
        private WaveTableOsc[] m_osc = null;
        private SampleOsc m_sampleOsc = null;
        /// <summary>
        /// One waveshaper per oscillator slot, built for Noise slots too, applied to each
        /// oscillator output before its level scales it.
        /// </summary>
        private WaveShaper[] m_waveShaper = null;
        private WaveShaper m_sampleWaveShaper = null;
        /// <summary>
        /// Applied last, to the amp-scaled mix, before panning and downsampling.
        /// </summary>
        private WaveShaper m_fxWaveShaper = null;
        /// <summary>
        /// Filled only for slots whose shape is Noise; the other entries stay null.
        /// </summary>
        private Noise[] m_noise = null;
        /// <summary>
        /// Built in Init from randomly drawn modes and excited by a single impulse on the first
        /// frame of each note; its output goes through filter 3.
        /// </summary>
        private ModalResonator m_modalOsc = null;		// modal resonator
        /// <summary>
        /// Filters 1 and 2 shape the oscillator mix according to FilterPath, filter 3 the modal
        /// resonator and filter 4 the sample oscillator; each has its own envelope below that
        /// scales its cutoff.
        /// </summary>
        private MultiModeFilter m_filter1 = null;
        private MultiModeFilter m_filter2 = null;
        private MultiModeFilter m_filter3 = null;
        private MultiModeFilter m_filter4 = null;
        /// <summary>
        /// The amp envelope: its output multiplies the final signal, it alone decides IsFinished,
        /// and its attack, decay, hold and release times also set m_numVoiceSamples.
        /// </summary>
        private ADSHR m_adshrAmp = null;
        private ADSR m_adsrFilter1 = null;
        private ADSR m_adsrFilter2 = null;
        private ADSR m_adsrFilter3 = null;
        private ADSR m_adsrFilter4 = null;
        /// <summary>
        /// General-purpose envelopes used only through the cached modEnv1On and modEnv2On depths;
        /// they act as modulation sources 1 and 2.
        /// </summary>
        private ADSR m_adsr1 = null;
        private ADSR m_adsr2 = null;
        /// <summary>
        /// LFO1 and LFO2 act as modulation sources 3 and 4; their pitch is recomputed from the
        /// patch and the two general envelopes every frame.
        /// </summary>
        private LFO m_lfo1 = null;
        private LFO m_lfo2 = null;
        /// <summary>
        /// Rebuilt in each Start from the patch's four source, destination and amount slots, and
        /// only read there to fill the cached depths.
        /// </summary>
        private ModulationMatrix m_modulationMatrix = null;

        /// <summary>
        /// Shared template oscillators built once for the class; Init gives each voice a clone
        /// instead of the shared object, since Process sets frequency and advances phase on the
        /// voice's oscillators.
        /// </summary>
        private static WaveTableOsc sineOsc = zenroVik.Modules.WaveUtils.sineOsc();
        private static WaveTableOsc sawOsc = zenroVik.Modules.WaveUtils.sawOsc();
        private static WaveTableOsc triangleOsc = zenroVik.Modules.WaveUtils.triangleOsc();
        private static WaveTableOsc pulseOsc = zenroVik.Modules.WaveUtils.pulseOsc();

        /// <summary>
        /// Upper bound on note length in seconds; Process outputs silence once m_index reaches the
        /// sample count derived from it.
        /// </summary>
        private float m_numSecs = 100;

        /// <summary>
        /// SampleRate * m_numSecs; for example 44100 * 100 gives 4,410,000 frames, after which the
        /// voice falls silent whatever its envelopes are doing.
        /// </summary>
        private int m_numSamples;		// the length of our note, in samples
        /// <summary>
        /// Sum of the amp envelope's attack, decay, hold and release times converted to samples;
        /// Process raises the end voice event when m_index equals it.
        /// </summary>
        private int m_numVoiceSamples;		// the length of our note, in samples
        /// <summary>
        /// Counts frames since Start, silent ones past the cap included; drives the modal impulse
        /// on frame 0, the downsampling hold and the end voice check.
        /// </summary>
        private UInt32 m_index = 0;		// current sample index during processing
        /// <summary>
        /// The value held by the downsampler, repeated on frames between refreshes.
        /// </summary>
        private float m_lastOutput = 0f;
        /// <summary>
        /// Base sample-oscillator rate, 1 divided by the sample's size; stays 0 when the sample
        /// shape is not one of those listed in Init.
        /// </summary>
        private float m_sample1Freq = 0;
        /// <summary>
        /// Velocity from Start, a plain gain on the final output alongside FinalGain.
        /// </summary>
        private float m_startVelocity = 1;
        #endregion

        #region Modulation
        #region Modulation destinations
        /// <summary>
        /// Cached modulation depths, one per source and destination pair, filled in Start; Process
        /// adds each as source value times depth to its destination, so a zero depth leaves that
        /// destination unmodulated.
        /// </summary>
        private float modEnv1OnLFO1Pitch = 0f;
        private float modEnv2OnLFO1Pitch = 0f;
        private float modEnv1OnLFO2Pitch = 0f;
        private float modEnv2OnLFO2Pitch = 0f;
        private float modEnv1OnMainTuning = 0f;
        private float modEnv2OnMainTuning = 0f;
        private float modLFO1OnMainTuning = 0f;
        private float modLFO2OnMainTuning = 0f;
        private float modEnv1OnFilter1Cutoff = 0f;
        private float modEnv2OnFilter1Cutoff = 0f;
        private float modLFO1OnFilter1Cutoff = 0f;
        private float modLFO2OnFilter1Cutoff = 0f;
        private float modEnv1OnFilter1Resonance = 0f;
        private float modEnv2OnFilter1Resonance = 0f;
        private float modLFO1OnFilter1Resonance = 0f;
        private float modLFO2OnFilter1Resonance = 0f;
        private float modEnv1OnFilter2Cutoff = 0f;
        private float modEnv2OnFilter2Cutoff = 0f;
        private float modLFO1OnFilter2Cutoff = 0f;
        private float modLFO2OnFilter2Cutoff = 0f;
        private float modEnv1OnFilter2Resonance = 0f;
        private float modEnv2OnFilter2Resonance = 0f;
        private float modLFO1OnFilter2Resonance = 0f;
        private float modLFO2OnFilter2Resonance = 0f;
        private float modEnv1OnModalTuning = 0f;
        private float modEnv2OnModalTuning = 0f;
        private float modLFO1OnModalTuning = 0f;
        private float modLFO2OnModalTuning = 0f;
        private float modEnv1OnModalLevel = 0f;
        private float modEnv2OnModalLevel = 0f;
        private float modLFO1OnModalLevel = 0f;
        private float modLFO2OnModalLevel = 0f;
        private float modEnv1OnFilter3Cutoff = 0f;
        private float modEnv2OnFilter3Cutoff = 0f;
        private float modLFO1OnFilter3Cutoff = 0f;
        private float modLFO2OnFilter3Cutoff = 0f;
        private float modEnv1OnFilter3Resonance = 0f;
        private float modEnv2OnFilter3Resonance = 0f;
        private float modLFO1OnFilter3Resonance = 0f;
        private float modLFO2OnFilter3Resonance = 0f;
        private float modEnv1OnFilter4Cutoff = 0f;
        private float modEnv2OnFilter4Cutoff = 0f;
        private float modLFO1OnFilter4Cutoff = 0f;
        private float modLFO2OnFilter4Cutoff = 0f;
        private float modEnv1OnFilter4Resonance = 0f;
        private float modEnv2OnFilter4Resonance = 0f;
        private float modLFO1OnFilter4Resonance = 0f;
        private float modLFO2OnFilter4Resonance = 0f;
        private float modEnv1OnPan = 0f;
        private float modEnv2OnPan = 0f;
        private float modLFO1OnPan = 0f;
        private float modLFO2OnPan = 0f;
        private float modEnv1OnAmp = 0f;
        private float modEnv2OnAmp = 0f;
        private float modLFO1OnAmp = 0f;
        private float modLFO2OnAmp = 0f;
        /// <summary>
        /// Per-oscillator depths indexed by slot 0 to 3, matching m_osc; Start fills the level
        /// depths from destinations 9 to 12 and the pitch depths from 1 to 4.
        /// </summary>
        private float[] modEnv1OnOscLevel = new float[4];
        private float[] modEnv2OnOscLevel = new float[4];
        private float[] modLFO1OnOscLevel = new float[4];
        private float[] modLFO2OnOscLevel = new float[4];
        private float[] modEnv1OnOscPitch = new float[4];
        private float[] modEnv2OnOscPitch = new float[4];
        private float[] modLFO1OnOscPitch = new float[4];
        private float[] modLFO2OnOscPitch = new float[4];
        private float modEnv1OnSample1OscLevel = 0f;
        private float modEnv2OnSample1OscLevel = 0f;
        private float modLFO1OnSample1OscLevel = 0f;
        private float modLFO2OnSample1OscLevel = 0f;
        private float modEnv1OnSample1OscPitch = 0f;
        private float modEnv2OnSample1OscPitch = 0f;
        private float modLFO1OnSample1OscPitch = 0f;
        private float modLFO2OnSample1OscPitch = 0f;
        #endregion

        /// <summary>
        /// Note pitch from Start, added to the main tuning in the same cents units after the tuning
        /// clamp.
        /// </summary>
        private float m_startPitch = 0;
        #endregion

        #endregion

        #region Operations

        // multiplier to get constant loudness over center range (from chuck)
        private static float PAN_LAW_ATTENUATION = -3f; //dB
        /// <summary>
        /// With -3 dB, 10^(-3/20) is about 0.708, so the scale is 2 - 4*0.708, about -0.832. The
        /// gain curve s*p*p + (1-s)*p then gives 0 at p = 0, 1 at p = 1 and about 0.708 (-3 dB) at
        /// p = 0.5, keeping power roughly constant near the center.
        /// </summary>
        private static float m_panScale = 2 - 4 * (float)Math.Pow(10.0, PAN_LAW_ATTENUATION / 20.0);

        /// <summary>
        /// Builds every module from the patch and must run before Start, which dereferences
        /// m_patch, the envelopes and the LFOs. Filter cutoff and Q, LFO pitch and oscillator
        /// frequency set here are overwritten by Process, so what persists from here is which
        /// modules exist, the filter modes, the modal modes and the envelope and LFO settings.
        /// </summary>
        public override void Init(Patch patch)
        {
            // Times Init and writes start and end lines to the console; it has no effect on the
            // sound.
            Win32.HiPerfTimer t = new Win32.HiPerfTimer();
            t.Start();
            Console.WriteLine("Init voice start");

            // The patch is kept per voice, so each voice plays with the patch it was initialized
            // with.
            m_patch = (Analog1Patch)patch;

            // The (Int32) cast truncates, so a fractional product is rounded toward zero.
            m_numSamples = (Int32)(Settings.SampleRate * m_numSecs);
            // For example attack 0.01, decay 0.2, hold 0.5 and release 0.3 sum to 1.01, giving
            // 44541 samples at 44100 Hz, the index at which Process raises the end voice event.
            m_numVoiceSamples = (Int32)(Settings.SampleRate * (m_patch.AmpAttack + m_patch.AmpDecay + m_patch.AmpHold + m_patch.AmpRelease));

            // Four slots each, matching the four entries Process reads from OscShapes, OscLevels
            // and OscPitches.
            m_osc = new WaveTableOsc[4];
            m_waveShaper = new WaveShaper[4];
            m_noise = new Noise[4];
            for (int i = 0; i < m_osc.Length; i++)
            {
                // The first matching shape wins: Noise gets a Noise generator and leaves m_osc[i]
                // null, each other listed shape clones a shared wavetable. Process reads OscShapes
                // again every frame to choose between m_noise and m_osc, so the shapes must still
                // match the ones seen here.
                if (m_patch.OscShapes[i] == OscShape.Noise)
                    m_noise[i] = new Noise();
                else if (m_patch.OscShapes[i] == OscShape.Sine)
                    m_osc[i] = sineOsc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Saw)
                    m_osc[i] = sawOsc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Pulse)
                    m_osc[i] = pulseOsc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Triangle)
                    m_osc[i] = triangleOsc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalAh1)
                    m_osc[i] = Analog1Patch.vocalAh1Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalIh1)
                    m_osc[i] = Analog1Patch.vocalIh1Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalOh1)
                    m_osc[i] = Analog1Patch.vocalOh1Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalAh2)
                    m_osc[i] = Analog1Patch.vocalAh2Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalIh2)
                    m_osc[i] = Analog1Patch.vocalIh2Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalOh2)
                    m_osc[i] = Analog1Patch.vocalOh2Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalAh3)
                    m_osc[i] = Analog1Patch.vocalAh3Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalIh3)
                    m_osc[i] = Analog1Patch.vocalIh3Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.VocalOh3)
                    m_osc[i] = Analog1Patch.vocalOh3Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Cat1)
                    m_osc[i] = Analog1Patch.waveCat1Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Cat2)
                    m_osc[i] = Analog1Patch.waveCat2Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Cat3)
                    m_osc[i] = Analog1Patch.waveCat3Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Monkey1)
                    m_osc[i] = Analog1Patch.waveMonkey1Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Monkey2)
                    m_osc[i] = Analog1Patch.waveMonkey2Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Monkey3)
                    m_osc[i] = Analog1Patch.waveMonkey3Osc.Clone();
                else if (m_patch.OscShapes[i] == OscShape.Brass)
                    m_osc[i] = Analog1Patch.waveBrassOsc.Clone();

                // Built for every slot, Noise included, since Process passes noise through the
                // same per-slot shaper.
                m_waveShaper[i] = new WaveShaper(m_patch.WaveShapeTypes[i]);
            }

            // Fixed seed: each Init draws the same random sequence, so every voice built from the
            // same patch gets identical modes.
            int seed = 33333;
            System.Random random = new System.Random(seed);

            List<Mode> listModes = new List<Mode>();
            ModalSettings modalSettings = new ModalSettings();
            // Random.Next(n) returns 0 to n-1, so the count ranges from m_minModes up to
            // m_maxModes - 1. It is drawn from a default-constructed ModalSettings, before the
            // shape choice below replaces the settings used for each mode's frequency, amplitude
            // and damping.
            int nModes = modalSettings.m_minModes + random.Next(modalSettings.m_maxModes - modalSettings.m_minModes);
            // Preset ranges for the modal shapes; the loop below reads only the min and max
            // frequency, amplitude and damping from whichever one is chosen.
            ModalSettings modalSettingsBottle = new ModalSettings(2, 5, 2452, 3562, 0.001f, 1f, 5, 14, false, 0.2f, 1f, 4, 500, 1.0f);
            ModalSettings modalSettingsMetal1 = new ModalSettings(10, 27, 232, 6004, 0.001f, 1f, 10, 47, false, 0.2f, 1f, 4, 500, 1.0f);
            ModalSettings modalSettingsMetal2 = new ModalSettings(10, 27, 10, 454, 0.001f, 0.467f, 3, 5, false, 0.2f, 1f, 4, 500, 1.0f);
            ModalSettings modalSettingsWood1 = new ModalSettings(10, 20, 232, 676, 0.001f, 1f, 27, 71, true, 0.2f, 1f, 4, 500, 1.0f);
                
            // Independent ifs on distinct values, so at most one matches; any other Mod1Shape,
            // None included, keeps the default settings. With None, Process skips the resonator,
            // though it is still built here.
            if (m_patch.Mod1Shape == ModalShape.Metal1)
                modalSettings = modalSettingsMetal1;
            if (m_patch.Mod1Shape == ModalShape.Metal2)
                modalSettings = modalSettingsMetal2;
            if (m_patch.Mod1Shape == ModalShape.Glass1)
                modalSettings = modalSettingsBottle;
            if (m_patch.Mod1Shape == ModalShape.Wood1)
                modalSettings = modalSettingsWood1;
            
            // Each mode draws frequency, amplitude and damping uniformly in its range, in that
            // order, so reordering these draws changes every mode produced from the seed; for
            // example a draw of 0.25 in a 200 to 600 range gives 300. Mode takes them as (freq,
            // decay, amp).
            for (int i = 0; i < nModes; i++)
            {
                float freq = modalSettings.m_minFreq + (float)(random.NextDouble() * (modalSettings.m_maxFreq - modalSettings.m_minFreq));
                float amp = modalSettings.m_minAmp + (float)(random.NextDouble() * (modalSettings.m_maxAmp - modalSettings.m_minAmp));
                float decay = modalSettings.m_minDamp + (float)(random.NextDouble() * (modalSettings.m_maxDamp - modalSettings.m_minDamp));

                Mode mode = new Mode(freq, decay, amp);
                listModes.Add(mode);
            }
            m_modalOsc = new ModalResonator(listModes);
            // The amplitude scale stays 1 and the damping scale stays ModalDamping for the whole
            // note, while Process replaces AuxFreqScale every frame from the tuning.
            m_modalOsc.AuxAmpScale = 1;
            m_modalOsc.AuxFreqScale = 1;
            m_modalOsc.AuxDampScale = m_patch.ModalDamping;

            // An unlisted sample shape leaves the sample oscillator null and its rate at 0, so
            // Process must only use it when the shape is not None.
            if (m_patch.Sample1Shape == SampleShape.Punch1)
            {
                m_sampleOsc = Analog1Patch.punch1Osc.Clone();
                // With no pitch offset and no tuning the rate is 1/size per output sample; Process
                // scales it by Sample1Pitch and the main tuning.
                m_sample1Freq = 1f / Analog1Patch.punch1Size;
            }
            else if (m_patch.Sample1Shape == SampleShape.Punch2)
            {
                m_sampleOsc = Analog1Patch.punch2Osc.Clone();
                m_sample1Freq = 1f / Analog1Patch.punch2Size;
            }
            else if (m_patch.Sample1Shape == SampleShape.Punch3)
            {
                m_sampleOsc = Analog1Patch.punch3Osc.Clone();
                m_sample1Freq = 1f / Analog1Patch.punch3Size;
            }
            else if (m_patch.Sample1Shape == SampleShape.Punch4)
            {
                m_sampleOsc = Analog1Patch.punch4Osc.Clone();
                m_sample1Freq = 1f / Analog1Patch.punch4Size;
            }
            else if (m_patch.Sample1Shape == SampleShape.Block1)
            {
                m_sampleOsc = Analog1Patch.block1Osc.Clone();
                m_sample1Freq = 1f / Analog1Patch.block1Size;
            }
            else if (m_patch.Sample1Shape == SampleShape.Brass)
            {
                m_sampleOsc = Analog1Patch.brassOsc.Clone();
                m_sample1Freq = 1f / Analog1Patch.brassSize;
            }
            // Built whatever the sample shape; it shapes the sample oscillator output before its
            // level is applied.
            m_sampleWaveShaper = new WaveShaper(m_patch.Sample1WaveShaper);

            // The mode is fixed here; Fc and Q are replaced on every frame that takes a filtered
            // path, with Fc then in normalized units, cutoff over sample rate.
            m_filter1 = new MultiModeFilter(m_patch.Filter1Mode);
            m_filter1.Fc = m_patch.Filter1Cutoff;
            m_filter1.Q = m_patch.Filter1Q;
            // This envelope multiplies filter 1's modulated cutoff on each frame, so an envelope
            // value of 0 drives the cutoff to 0 whatever the patch cutoff is.
            m_adsrFilter1 = new ADSR();
            m_adsrFilter1.SetAttackRate(m_patch.Filter1Attack);
            m_adsrFilter1.SetDecayRate(m_patch.Filter1Decay);
            m_adsrFilter1.SetSustainLevel(m_patch.Filter1Sustain);
            m_adsrFilter1.SetReleaseRate(m_patch.Filter1Release);
            
            m_filter2 = new MultiModeFilter(m_patch.Filter2Mode);
            m_filter2.Fc = m_patch.Filter2Cutoff;
            m_filter2.Q = m_patch.Filter2Q;
            m_adsrFilter2 = new ADSR();
            m_adsrFilter2.SetAttackRate(m_patch.Filter2Attack);
            m_adsrFilter2.SetDecayRate(m_patch.Filter2Decay);
            m_adsrFilter2.SetSustainLevel(m_patch.Filter2Sustain);
            m_adsrFilter2.SetReleaseRate(m_patch.Filter2Release);

            m_filter3 = new MultiModeFilter(m_patch.Filter3Mode);
            m_filter3.Fc = m_patch.Filter3Cutoff;
            m_filter3.Q = m_patch.Filter3Q;
            m_adsrFilter3 = new ADSR();
            m_adsrFilter3.SetAttackRate(m_patch.Filter3Attack);
            m_adsrFilter3.SetDecayRate(m_patch.Filter3Decay);
            m_adsrFilter3.SetSustainLevel(m_patch.Filter3Sustain);
            m_adsrFilter3.SetReleaseRate(m_patch.Filter3Release);

            m_filter4 = new MultiModeFilter(m_patch.Filter4Mode);
            m_filter4.Fc = m_patch.Filter4Cutoff;
            m_filter4.Q = m_patch.Filter4Q;
            m_adsrFilter4 = new ADSR();
            m_adsrFilter4.SetAttackRate(m_patch.Filter4Attack);
            m_adsrFilter4.SetDecayRate(m_patch.Filter4Decay);
            m_adsrFilter4.SetSustainLevel(m_patch.Filter4Sustain);
            m_adsrFilter4.SetReleaseRate(m_patch.Filter4Release);

            m_adshrAmp = new ADSHR();
            m_adshrAmp.SetAttackRate(m_patch.AmpAttack);
            m_adshrAmp.SetDecayRate(m_patch.AmpDecay);
            m_adshrAmp.SetSustainLevel(m_patch.AmpSustain);
            m_adshrAmp.SetHoldRate(m_patch.AmpHold);
            m_adshrAmp.SetReleaseRate(m_patch.AmpRelease);

            m_adsr1 = new ADSR();
            m_adsr1.SetAttackRate(m_patch.Env1Attack);
            m_adsr1.SetDecayRate(m_patch.Env1Decay);
            m_adsr1.SetSustainLevel(m_patch.Env1Sustain);
            m_adsr1.SetReleaseRate(m_patch.Env1Release);

            m_adsr2 = new ADSR();
            m_adsr2.SetAttackRate(m_patch.Env2Attack);
            m_adsr2.SetDecayRate(m_patch.Env2Decay);
            m_adsr2.SetSustainLevel(m_patch.Env2Sustain);
            m_adsr2.SetReleaseRate(m_patch.Env2Release);

            // Amplitude 1 and bipolar polarity are fixed for both LFOs, and the Pitch set here is
            // overwritten each frame. Process maps each Tick value x through 2*(x - 0.5), so a
            // value of 0.75 contributes +0.5 times the routed depth.
            m_lfo1 = new LFO();
            m_lfo1.Pitch = m_patch.LFO1Pitch;
            m_lfo1.Waveform = m_patch.LFO1Shape;
            m_lfo1.Amplitude = 1;
            m_lfo1.FadeIn = m_patch.LFO1FadeIn;
            m_lfo1.Phase = m_patch.LFO1Phase;
            m_lfo1.Pol = LFO.Polarity.BiPolar;

            m_lfo2 = new LFO();
            m_lfo2.Pitch = m_patch.LFO2Pitch;
            m_lfo2.Waveform = m_patch.LFO2Shape;
            m_lfo2.Amplitude = 1;
            m_lfo2.FadeIn = m_patch.LFO2FadeIn;
            m_lfo2.Phase = m_patch.LFO2Phase;
            m_lfo2.Pol = LFO.Polarity.BiPolar;

            // Shapes the final amp-scaled signal with the patch's global waveshaper type.
            m_fxWaveShaper = new WaveShaper(m_patch.WaveShaperType);

            t.Stop();
            Console.WriteLine("Init voice end: " + t.Duration);

            // Each module reports to the patch's EventHandler under its own name, so the patch can
            // tell the LFOs and envelopes apart; the voice itself raises "end voice" under "patch"
            // in Process.
            m_lfo1.SetEventHandler("lfo1", new Patch.PatchEventHandler(m_patch.EventHandler));
            m_lfo2.SetEventHandler("lfo2", new Patch.PatchEventHandler(m_patch.EventHandler));
            m_adsr1.SetEventHandler("env1", new Patch.PatchEventHandler(m_patch.EventHandler));
            m_adsr2.SetEventHandler("env2", new Patch.PatchEventHandler(m_patch.EventHandler));
            m_adsrFilter1.SetEventHandler("env filter 1", new Patch.PatchEventHandler(m_patch.EventHandler));
            m_adsrFilter2.SetEventHandler("env filter 2", new Patch.PatchEventHandler(m_patch.EventHandler));
            m_adsrFilter3.SetEventHandler("env filter 3", new Patch.PatchEventHandler(m_patch.EventHandler));
            m_adsrFilter4.SetEventHandler("env filter 4", new Patch.PatchEventHandler(m_patch.EventHandler));
            m_adshrAmp.SetEventHandler("env amp", new Patch.PatchEventHandler(m_patch.EventHandler));
        }

        /// <summary>
        /// Starts a note and needs Init first. StartParameters must be a Dictionary&lt;string,
        /// object&gt; holding boxed floats under "Pitch" and "Velocity"; a missing key leaves ret
        /// null and the float unboxing then throws. All per-note state restarts here: sample index,
        /// LFO phase, every envelope and the cached depths.
        /// </summary>
        public override void Start(StartVoiceParams startParams)
        {
            object ret;
            ((Dictionary<string, object>)startParams.StartParameters).TryGetValue("Pitch", out ret);
            m_startPitch = (float)ret;

            ((Dictionary<string, object>)startParams.StartParameters).TryGetValue("Velocity", out ret);
            m_startVelocity = (float)ret;

            // Restarting at 0 re-arms the modal impulse, the downsampling hold and the end voice
            // check.
            m_index = 0;
            m_lfo1.Retrigger();
            m_lfo2.Retrigger();

            // Reset precedes Gate(true) for every envelope, so gating starts from the reset state
            // rather than from wherever the previous note left it.
            m_adshrAmp.Reset();
            m_adshrAmp.Gate(true);

            m_adsr1.Reset();
            m_adsr1.Gate(true);

            m_adsr2.Reset();
            m_adsr2.Gate(true);

            m_adsrFilter1.Reset();
            m_adsrFilter1.Gate(true);

            m_adsrFilter2.Reset();
            m_adsrFilter2.Gate(true);

            m_adsrFilter3.Reset();
            m_adsrFilter3.Gate(true);

            m_adsrFilter4.Reset();
            m_adsrFilter4.Gate(true);

            // A fresh matrix per note drops the previous note's routings; the four slots come from
            // the patch's ModSources, ModDests and ModAmount arrays, with source and destination
            // cast to ushort ids.
            m_modulationMatrix = new zenroVik.Modules.ModulationMatrix();
            m_modulationMatrix.AddModulation((ushort)m_patch.ModSources[0], (ushort)m_patch.ModDests[0], m_patch.ModAmount[0]);
            m_modulationMatrix.AddModulation((ushort)m_patch.ModSources[1], (ushort)m_patch.ModDests[1], m_patch.ModAmount[1]);
            m_modulationMatrix.AddModulation((ushort)m_patch.ModSources[2], (ushort)m_patch.ModDests[2], m_patch.ModAmount[2]);
            m_modulationMatrix.AddModulation((ushort)m_patch.ModSources[3], (ushort)m_patch.ModDests[3], m_patch.ModAmount[3]);

            // Depths are looked up once per note and cached in fields, so Process never queries
            // the matrix. Source ids 1 to 4 fill the Env1, Env2, LFO1 and LFO2 fields and the
            // second argument is the destination id; for example (3, 20) fills
            // modLFO1OnFilter1Cutoff. These ids must stay in step with the ids the patch stores in
            // ModDests.
            modEnv1OnLFO1Pitch = m_modulationMatrix.ModulationAmount(1, 18);
            modEnv2OnLFO1Pitch = m_modulationMatrix.ModulationAmount(2, 18);
            modEnv1OnLFO2Pitch = m_modulationMatrix.ModulationAmount(1, 19);
            modEnv2OnLFO2Pitch = m_modulationMatrix.ModulationAmount(2, 19);
            modEnv1OnMainTuning = m_modulationMatrix.ModulationAmount(1, 17);
            modEnv2OnMainTuning = m_modulationMatrix.ModulationAmount(2, 17);
            modLFO1OnMainTuning = m_modulationMatrix.ModulationAmount(3, 17);
            modLFO2OnMainTuning = m_modulationMatrix.ModulationAmount(4, 17);
            modEnv1OnFilter1Cutoff = m_modulationMatrix.ModulationAmount(1, 20);
            modEnv2OnFilter1Cutoff = m_modulationMatrix.ModulationAmount(2, 20);
            modLFO1OnFilter1Cutoff = m_modulationMatrix.ModulationAmount(3, 20);
            modLFO2OnFilter1Cutoff = m_modulationMatrix.ModulationAmount(4, 20);
            modEnv1OnFilter1Resonance = m_modulationMatrix.ModulationAmount(1, 24);
            modEnv2OnFilter1Resonance = m_modulationMatrix.ModulationAmount(2, 24);
            modLFO1OnFilter1Resonance = m_modulationMatrix.ModulationAmount(3, 24);
            modLFO2OnFilter1Resonance = m_modulationMatrix.ModulationAmount(4, 24);
            modEnv1OnFilter2Cutoff = m_modulationMatrix.ModulationAmount(1, 21);
            modEnv2OnFilter2Cutoff = m_modulationMatrix.ModulationAmount(2, 21);
            modLFO1OnFilter2Cutoff = m_modulationMatrix.ModulationAmount(3, 21);
            modLFO2OnFilter2Cutoff = m_modulationMatrix.ModulationAmount(4, 21);
            modEnv1OnFilter2Resonance = m_modulationMatrix.ModulationAmount(1, 25);
            modEnv2OnFilter2Resonance = m_modulationMatrix.ModulationAmount(2, 25);
            modLFO1OnFilter2Resonance = m_modulationMatrix.ModulationAmount(3, 25);
            modLFO2OnFilter2Resonance = m_modulationMatrix.ModulationAmount(4, 25);
            modEnv1OnModalTuning = m_modulationMatrix.ModulationAmount(1, 14);
            modEnv2OnModalTuning = m_modulationMatrix.ModulationAmount(2, 14);
            modLFO1OnModalTuning = m_modulationMatrix.ModulationAmount(3, 14);
            modLFO2OnModalTuning = m_modulationMatrix.ModulationAmount(4, 14);
            modEnv1OnModalLevel = m_modulationMatrix.ModulationAmount(1, 13);
            modEnv2OnModalLevel = m_modulationMatrix.ModulationAmount(2, 13);
            modLFO1OnModalLevel = m_modulationMatrix.ModulationAmount(3, 13);
            modLFO2OnModalLevel = m_modulationMatrix.ModulationAmount(4, 13);
            modEnv1OnFilter3Cutoff = m_modulationMatrix.ModulationAmount(1, 22);
            modEnv2OnFilter3Cutoff = m_modulationMatrix.ModulationAmount(2, 22);
            modLFO1OnFilter3Cutoff = m_modulationMatrix.ModulationAmount(3, 22);
            modLFO2OnFilter3Cutoff = m_modulationMatrix.ModulationAmount(4, 22);
            modEnv1OnFilter3Resonance = m_modulationMatrix.ModulationAmount(1, 26);
            modEnv2OnFilter3Resonance = m_modulationMatrix.ModulationAmount(2, 26);
            modLFO1OnFilter3Resonance = m_modulationMatrix.ModulationAmount(3, 26);
            modLFO2OnFilter3Resonance = m_modulationMatrix.ModulationAmount(4, 26);
            modEnv1OnFilter4Cutoff = m_modulationMatrix.ModulationAmount(1, 23);
            modEnv2OnFilter4Cutoff = m_modulationMatrix.ModulationAmount(2, 23);
            modLFO1OnFilter4Cutoff = m_modulationMatrix.ModulationAmount(3, 23);
            modLFO2OnFilter4Cutoff = m_modulationMatrix.ModulationAmount(4, 23);
            modEnv1OnFilter4Resonance = m_modulationMatrix.ModulationAmount(1, 27);
            modEnv2OnFilter4Resonance = m_modulationMatrix.ModulationAmount(2, 27);
            modLFO1OnFilter4Resonance = m_modulationMatrix.ModulationAmount(3, 27);
            modLFO2OnFilter4Resonance = m_modulationMatrix.ModulationAmount(4, 27);
            modEnv1OnPan = m_modulationMatrix.ModulationAmount(1, (ushort)29);
            modEnv2OnPan = m_modulationMatrix.ModulationAmount(2, (ushort)29);
            modLFO1OnPan = m_modulationMatrix.ModulationAmount(3, (ushort)29);
            modLFO2OnPan = m_modulationMatrix.ModulationAmount(4, (ushort)29);
            modEnv1OnAmp = m_modulationMatrix.ModulationAmount(1, 28);
            modEnv2OnAmp = m_modulationMatrix.ModulationAmount(2, 28);
            modLFO1OnAmp = m_modulationMatrix.ModulationAmount(3, 28);
            modLFO2OnAmp = m_modulationMatrix.ModulationAmount(4, 28);
            // Slot i's level depth comes from destination 9 + i and its pitch depth from
            // destination 1 + i, so slot 2 uses ids 11 and 3.
            ushort[] oscLevelDest = { 9, 10, 11, 12 };
            ushort[] oscPitchDest = { 1, 2, 3, 4 };
            for (int i = 0; i < 4; i++)
            {
                modEnv1OnOscLevel[i] = m_modulationMatrix.ModulationAmount(1, oscLevelDest[i]);
                modEnv2OnOscLevel[i] = m_modulationMatrix.ModulationAmount(2, oscLevelDest[i]);
                modLFO1OnOscLevel[i] = m_modulationMatrix.ModulationAmount(3, oscLevelDest[i]);
                modLFO2OnOscLevel[i] = m_modulationMatrix.ModulationAmount(4, oscLevelDest[i]);
                modEnv1OnOscPitch[i] = m_modulationMatrix.ModulationAmount(1, oscPitchDest[i]);
                modEnv2OnOscPitch[i] = m_modulationMatrix.ModulationAmount(2, oscPitchDest[i]);
                modLFO1OnOscPitch[i] = m_modulationMatrix.ModulationAmount(3, oscPitchDest[i]);
                modLFO2OnOscPitch[i] = m_modulationMatrix.ModulationAmount(4, oscPitchDest[i]);
            }
            modEnv1OnSample1OscLevel = m_modulationMatrix.ModulationAmount(1, 15);
            modEnv2OnSample1OscLevel = m_modulationMatrix.ModulationAmount(2, 15);
            modLFO1OnSample1OscLevel = m_modulationMatrix.ModulationAmount(3, 15);
            modLFO2OnSample1OscLevel = m_modulationMatrix.ModulationAmount(4, 15);
            modEnv1OnSample1OscPitch = m_modulationMatrix.ModulationAmount(1, 16);
            modEnv2OnSample1OscPitch = m_modulationMatrix.ModulationAmount(2, 16);
            modLFO1OnSample1OscPitch = m_modulationMatrix.ModulationAmount(3, 16);
            modLFO2OnSample1OscPitch = m_modulationMatrix.ModulationAmount(4, 16);
        }

        // The voice reads the patch values itself on every sample
        public override void UpdateInternals()
        {
        }

        /// <summary>
        /// Adds this voice into an interleaved stereo buffer of data.Length / 2 frames: data[i*2]
        /// receives the l_coeff side and data[i*2 + 1] the r_coeff side. Output is added rather
        /// than assigned, so existing contents are kept and several voices can sum into one buffer.
        /// Per frame, the oscillators feed filters 1 and 2, the modal and sample paths are added,
        /// then amp, waveshaper, pan and the downsampling hold follow.
        /// </summary>
        public override void Process(UInt32 offset, ref float[] data, int channels)
        {
            // Frames before offset precede the note within this block; adding 0 leaves them
            // unchanged, and m_index does not advance for them.
            for (int i = 0; i < offset; i++)
            {
                data[i * 2] += 0;
                data[i * 2 + 1] += 0;
            }

            // From offset on, each frame produces one voice sample and advances m_index once, even
            // past the length cap.
            for (int i = (int)offset; i < data.Length/2; i++)
            {
                // Past m_numSamples the voice only adds silence.
                if (m_index < m_numSamples)
                {
                    // Every envelope advances exactly once per frame, before any use, so all
                    // stages within a frame see the same values; env3Mod to env6Mod scale the
                    // cutoffs of filters 1 to 4, and env7Mod is the amp envelope.
                    float env1Mod = m_adsr1.Process();
                    float env2Mod = m_adsr2.Process();
                    float env3Mod = m_adsrFilter1.Process();
                    float env4Mod = m_adsrFilter2.Process();
                    float env5Mod = m_adsrFilter3.Process();
                    float env6Mod = m_adsrFilter4.Process();
                    float env7Mod = m_adshrAmp.Process();

                    // The pitch is rebuilt from the patch each frame rather than adjusted, so
                    // modulation does not accumulate across frames; for example LFO1Pitch 2 with
                    // envelope value 0.5 and depth 4 gives 2 + 0.5*4 = 4.
                    m_lfo1.Pitch = m_patch.LFO1Pitch;
                    float lfo = 0.0f;
                    float mod = modEnv1OnLFO1Pitch;
                    if (mod != 0)
                        m_lfo1.Pitch += env1Mod * mod;
                    mod = modEnv2OnLFO1Pitch;
                    if (mod != 0)
                        m_lfo1.Pitch += env2Mod * mod;
                    // Clamped to 0.001 through 22000, so negative modulation keeps the pitch
                    // positive.
                    if (m_lfo1.Pitch < 0.001f) m_lfo1.Pitch = 0.001f;
                    if (m_lfo1.Pitch > 22000) m_lfo1.Pitch = 22000;

                    m_lfo2.Pitch = m_patch.LFO2Pitch;
                    m_lfo2.Pitch += env1Mod * modEnv1OnLFO2Pitch;
                    m_lfo2.Pitch += env2Mod * modEnv2OnLFO2Pitch;
                    if (m_lfo2.Pitch < 0.001f) m_lfo2.Pitch = 0.001f;
                    if (m_lfo2.Pitch > 22000) m_lfo2.Pitch = 22000;

                    // Both LFOs tick after their pitch is set, so this frame's modulated pitch
                    // already applies.
                    lfo = m_lfo1.Tick();
                    float lfo2 = m_lfo2.Tick();

                    // Main tuning in cents, modulated and then clamped to ±4800 cents, four
                    // octaves.
                    float infTuning = m_patch.MainTuning;	// cents
                    infTuning += env1Mod * modEnv1OnMainTuning;
                    infTuning += env2Mod * modEnv2OnMainTuning;
                    infTuning += 2 * ((float)lfo - 0.5f) * modLFO1OnMainTuning;
                    infTuning += 2 * ((float)lfo2 - 0.5f) * modLFO2OnMainTuning;
                    if (infTuning < -4800) infTuning = -4800;
                    if (infTuning > 4800) infTuning = 4800;
                    // The note pitch is added after the clamp, so the total can exceed ±4800.
                    infTuning += m_startPitch;
                    // inf feeds the NoFilter, Filter1Only, Series and Parallel paths; inf1 sums
                    // slots 0 and 1 and inf2 slots 2 and 3 for TwoOscillatorsPerFilter.
                    float inf = 0;	// this variable is the final signal containing the sum of all oscillators and white noise
                    float inf1 = 0; // for filters in parallel with two osc per filter
                    float inf2 = 0;
                    for (int oscIndex = 0; oscIndex < 4; oscIndex++)
                    {
                        // Patch level plus four modulation terms, clamped to 0..1; for example
                        // level 0.8 with an LFO1 value of 1 and depth 0.5 gives 0.8 + 2*(1 -
                        // 0.5)*0.5 = 1.3, clamped to 1.
                        float oscLevel = m_patch.OscLevels[oscIndex];
                        oscLevel += env1Mod * modEnv1OnOscLevel[oscIndex];
                        oscLevel += env2Mod * modEnv2OnOscLevel[oscIndex];
                        oscLevel += 2 * ((float)lfo - 0.5f) * modLFO1OnOscLevel[oscIndex];
                        oscLevel += 2 * ((float)lfo2 - 0.5f) * modLFO2OnOscLevel[oscIndex];
                        if (oscLevel < 0) oscLevel = 0;
                        if (oscLevel > 1) oscLevel = 1;

                        // Noise slots read m_noise and skip pitch entirely; all other shapes use
                        // m_osc.
                        if (m_patch.OscShapes[oscIndex] == OscShape.Noise)
                        {
                            inf += oscLevel * m_waveShaper[oscIndex].Process(m_noise[oscIndex].Tick());
                            if (oscIndex < 2)
                                inf1 += oscLevel * m_waveShaper[oscIndex].Process(m_noise[oscIndex].Tick());
                            else
                                inf2 += oscLevel * m_waveShaper[oscIndex].Process(m_noise[oscIndex].Tick());
                        }
                        else
                        {

                            // The patch pitch is scaled by 2^(infTuning/1200), modulation is then
                            // added unscaled, and the sum is divided by the sample rate and
                            // clamped to 0..1; for example 440 with infTuning 1200 gives 880,
                            // about 0.01995 per sample at 44100 Hz.
                            float oscPitch = m_patch.OscPitches[oscIndex];
                            oscPitch *=
                                (float)Math.Pow(2, (infTuning / 1200.0f));
                            oscPitch += env1Mod * modEnv1OnOscPitch[oscIndex];
                            oscPitch += env2Mod * modEnv2OnOscPitch[oscIndex];
                            oscPitch += 2 * ((float)lfo - 0.5f) * modLFO1OnOscPitch[oscIndex];
                            oscPitch += 2 * ((float)lfo2 - 0.5f) * modLFO2OnOscPitch[oscIndex];
                            oscPitch /= Settings.SampleRate;
                            if (oscPitch < 0) oscPitch = 0;
                            if (oscPitch > 1) oscPitch = 1;

                            // Frequency is set before GetOutput, and the phase is advanced only at
                            // the end of the frame, so the output read here is at the current
                            // phase.
                            m_osc[oscIndex].SetFrequency(oscPitch);
                            inf += oscLevel * m_waveShaper[oscIndex].Process(m_osc[oscIndex].GetOutput());
                            if (oscIndex < 2)
                                inf1 += oscLevel * m_waveShaper[oscIndex].Process(m_osc[oscIndex].GetOutput());
                            else
                                inf2 += oscLevel * m_waveShaper[oscIndex].Process(m_osc[oscIndex].GetOutput());
                        }
                    }

                    // filter on main osc
                    float oscFilterOut = 0;
                    // With NoFilter the filter coefficients are not updated at all for this
                    // sample, and an unrecognized path leaves the output at 0.
                    if (m_patch.FilterPath == FilterStructure.NoFilter)
                    {
                        oscFilterOut = inf;
                    }
                    else
                    {
                        // Cutoff is the patch value plus modulation, scaled by filter 1's
                        // envelope, normalized by the sample rate and clamped to 0..1; for example
                        // 2000 with envelope 0.5 at 44100 Hz gives 1000/44100, about 0.0227.
                        float filterFc1 = m_patch.Filter1Cutoff;
                        filterFc1 += env1Mod * modEnv1OnFilter1Cutoff;
                        filterFc1 += env2Mod * modEnv2OnFilter1Cutoff;
                        filterFc1 += 2 * ((float)lfo - 0.5f) * modLFO1OnFilter1Cutoff;
                        filterFc1 += 2 * ((float)lfo2 - 0.5f) * modLFO2OnFilter1Cutoff;
                        filterFc1 *= env3Mod;
                        filterFc1 /= Settings.SampleRate;
                        if (filterFc1 < 0) filterFc1 = 0;
                        if (filterFc1 > 1) filterFc1 = 1;
                        m_filter1.Fc = filterFc1;

                        float filterQ1 = m_patch.Filter1Q;
                        filterQ1 += env1Mod * modEnv1OnFilter1Resonance;
                        filterQ1 += env2Mod * modEnv2OnFilter1Resonance;
                        filterQ1 += 2 * ((float)lfo - 0.5f) * modLFO1OnFilter1Resonance;
                        filterQ1 += 2 * ((float)lfo2 - 0.5f) * modLFO2OnFilter1Resonance;
                        // Q is kept within 0.001 to 4; a zero or negative result becomes 0.001.
                        if (filterQ1 <= 0.0f) filterQ1 = 0.001f;
                        if (filterQ1 > 4) filterQ1 = 4f;
                        m_filter1.Q = filterQ1;

                        // Filter 2 is updated on every filtered path, Filter1Only included, where
                        // its output is not used.
                        float filterFc2 = m_patch.Filter2Cutoff;
                        filterFc2 += env1Mod * modEnv1OnFilter2Cutoff;
                        filterFc2 += env2Mod * modEnv2OnFilter2Cutoff;
                        filterFc2 += 2 * ((float)lfo - 0.5f) * modLFO1OnFilter2Cutoff;
                        filterFc2 += 2 * ((float)lfo2 - 0.5f) * modLFO2OnFilter2Cutoff;
                        filterFc2 *= env4Mod;
                        filterFc2 /= Settings.SampleRate;
                        if (filterFc2 < 0) filterFc2 = 0;
                        if (filterFc2 > 1) filterFc2 = 1;
                        m_filter2.Fc = filterFc2;
                        float filterQ2 = m_patch.Filter2Q;
                        filterQ2 += env1Mod * modEnv1OnFilter2Resonance;
                        filterQ2 += env2Mod * modEnv2OnFilter2Resonance;
                        filterQ2 += 2 * ((float)lfo - 0.5f) * modLFO1OnFilter2Resonance;
                        filterQ2 += 2 * ((float)lfo2 - 0.5f) * modLFO2OnFilter2Resonance;
                        if (filterQ2 <= 0.0f) filterQ2 = 0.001f;
                        if (filterQ2 > 4) filterQ2 = 4f;
                        m_filter2.Q = filterQ2;

                        // Filter1Only and Series run inf through filter 1 (then filter 2 for
                        // Series), Parallel sums both filters fed with inf, and
                        // TwoOscillatorsPerFilter sends inf1 through filter 1 and inf2 through
                        // filter 2 and sums them.
                        if (m_patch.FilterPath == FilterStructure.Filter1Only)
                            oscFilterOut = m_filter1.Process(inf);
                        else if (m_patch.FilterPath == FilterStructure.Series)
                        {
                            oscFilterOut = m_filter1.Process(inf);
                            oscFilterOut = m_filter2.Process(oscFilterOut);
                        }
                        else if (m_patch.FilterPath == FilterStructure.Parallel)
                            oscFilterOut = m_filter1.Process(inf) + m_filter2.Process(inf);
                        else if (m_patch.FilterPath == FilterStructure.TwoOscillatorsPerFilter)
                            oscFilterOut = m_filter1.Process(inf1) + m_filter2.Process(inf2);
                    }

                    //modal
                    if (m_patch.Mod1Shape != ModalShape.None)
                    {
                        // Modal tuning is clamped to ±4800 cents on its own, then added to
                        // infTuning, which already includes the note pitch.
                        float modalTuning = m_patch.ModalTuning;
                        modalTuning += env1Mod * modEnv1OnModalTuning;
                        modalTuning += env2Mod * modEnv2OnModalTuning;
                        modalTuning += 2 * ((float)lfo - 0.5f) * modLFO1OnModalTuning;
                        modalTuning += 2 * ((float)lfo2 - 0.5f) * modLFO2OnModalTuning;
                        if (modalTuning < -4800) modalTuning = -4800;
                        if (modalTuning > 4800) modalTuning = 4800;
                        // For example infTuning 0 and modalTuning -1200 give a scale of 0.5.
                        m_modalOsc.AuxFreqScale = (float)Math.Pow(2, (infTuning + modalTuning) / 1200.0f);

                        float modalLevel = m_patch.ModalLevel;
                        modalLevel += env1Mod * modEnv1OnModalLevel;
                        modalLevel += env2Mod * modEnv2OnModalLevel;
                        modalLevel += 2 * ((float)lfo - 0.5f) * modLFO1OnModalLevel;
                        modalLevel += 2 * ((float)lfo2 - 0.5f) * modLFO2OnModalLevel;
                        if (modalLevel < 0) modalLevel = 0;
                        if (modalLevel > 1) modalLevel = 1;

                        float inModal = 0;
                        // A unit impulse on the note's first frame, then zero input, so the
                        // resonator rings from a single strike; modalLevel scales the output, not
                        // the excitation.
                        if (m_index == 0)
                            inModal += m_modalOsc.Tick(1) * modalLevel;
                        else
                            inModal += m_modalOsc.Tick(0) * modalLevel;

                        float modalFilterOut = 0;
                        // Same scheme as filters 1 and 2, with the cutoff scaled by filter 3's
                        // envelope.
                        float filterFc = m_patch.Filter3Cutoff;
                        filterFc += env1Mod * modEnv1OnFilter3Cutoff;
                        filterFc += env2Mod * modEnv2OnFilter3Cutoff;
                        filterFc += 2 * ((float)lfo - 0.5f) * modLFO1OnFilter3Cutoff;
                        filterFc += 2 * ((float)lfo2 - 0.5f) * modLFO2OnFilter3Cutoff;
                        filterFc *= env5Mod;
                        filterFc /= Settings.SampleRate;
                        if (filterFc < 0.0f) filterFc = 0.0f;
                        if (filterFc > 1.0f) filterFc = 1.0f;
                        m_filter3.Fc = filterFc;
                        float filterQ = m_patch.Filter3Q;
                        filterQ += env1Mod * modEnv1OnFilter3Resonance;
                        filterQ += env2Mod * modEnv2OnFilter3Resonance;
                        filterQ += 2 * ((float)lfo - 0.5f) * modLFO1OnFilter3Resonance;
                        filterQ += 2 * ((float)lfo2 - 0.5f) * modLFO2OnFilter3Resonance;
                        if (filterQ <= 0) filterQ = 0.001f;
                        if (filterQ > 4) filterQ = 4;
                        m_filter3.Q = filterQ;
                        modalFilterOut = m_filter3.Process(inModal);

                        oscFilterOut += modalFilterOut;
                    }

                    // Uses m_sampleOsc, which Init creates only for the listed sample shapes; None
                    // skips the whole sample path.
                    if (m_patch.Sample1Shape != SampleShape.None)
                    {
                        float sampleLevel = m_patch.Sample1Level;
                        sampleLevel += env1Mod * modEnv1OnSample1OscLevel;
                        sampleLevel += env2Mod * modEnv2OnSample1OscLevel;
                        sampleLevel += 2 * ((float)lfo - 0.5f) * modLFO1OnSample1OscLevel;
                        sampleLevel += 2 * ((float)lfo2 - 0.5f) * modLFO2OnSample1OscLevel;
                        if (sampleLevel < 0) sampleLevel = 0;
                        if (sampleLevel > 1) sampleLevel = 1;
                        float samplePitch = m_patch.Sample1Pitch;
                        samplePitch += env1Mod * modEnv1OnSample1OscPitch;
                        samplePitch += env2Mod * modEnv2OnSample1OscPitch;
                        samplePitch += 2 * ((float)lfo - 0.5f) * modLFO1OnSample1OscPitch;
                        samplePitch += 2 * ((float)lfo2 - 0.5f) * modLFO2OnSample1OscPitch;
                        if (samplePitch < -4800) samplePitch = -4800;
                        if (samplePitch > 4800) samplePitch = 4800;
                        // Base rate times two cents-based factors; for a 4410-sample sample,
                        // Sample1Pitch 1200 and infTuning 0 give 2/4410.
                        float samplerFreq = m_sample1Freq
                            * (float)Math.Pow(2, samplePitch / 1200.0f)
                            * (float)Math.Pow(2, infTuning / 1200.0f);
                        m_sampleOsc.SetFrequency(samplerFreq);
                        // The sample is waveshaped, scaled by its level, and then filtered by
                        // filter 4 below.
                        float sampleDrumOut = sampleLevel * m_sampleWaveShaper.Process(m_sampleOsc.GetOutput());

                        float filterFc = m_patch.Filter4Cutoff;
                        filterFc += env1Mod * modEnv1OnFilter4Cutoff;
                        filterFc += env2Mod * modEnv2OnFilter4Cutoff;
                        filterFc += 2 * ((float)lfo - 0.5f) * modLFO1OnFilter4Cutoff;
                        filterFc += 2 * ((float)lfo2 - 0.5f) * modLFO2OnFilter4Cutoff;
                        filterFc *= env6Mod;
                        filterFc /= Settings.SampleRate;

                        if (filterFc < 0) filterFc = 0;
                        if (filterFc > 1) filterFc = 1;
                        m_filter4.Fc = filterFc;

                        float filterQ = m_patch.Filter4Q;
                        filterQ += env1Mod * modEnv1OnFilter4Resonance;
                        filterQ += env2Mod * modEnv2OnFilter4Resonance;
                        filterQ += 2 * ((float)lfo - 0.5f) * modLFO1OnFilter4Resonance;
                        filterQ += 2 * ((float)lfo2 - 0.5f) * modLFO2OnFilter4Resonance;
                        if (filterQ <= 0.0f) filterQ = 0.001f;
                        if (filterQ > 4) filterQ = 4f;
                        m_filter4.Q = filterQ;

                        float sampleFilterOut = m_filter4.Process(sampleDrumOut);
                        oscFilterOut += sampleFilterOut;
                    }

                    //final out
                    float amp = 1f;
                    // Amp starts at 1 and only modulation lowers it; the clamp to -1..1 lets
                    // negative values invert the signal's polarity.
                    amp += env1Mod * modEnv1OnAmp;
                    amp += env2Mod * modEnv2OnAmp;
                    amp += 2 * ((float)lfo - 0.5f) * modLFO1OnAmp;
                    amp += 2 * ((float)lfo2 - 0.5f) * modLFO2OnAmp;
                    if (amp < -1) amp = -1;
                    if (amp > 1) amp = 1;
                    // The amp envelope multiplies after all paths are summed, and the fx
                    // waveshaper then acts on the result.
                    float final = amp * env7Mod * oscFilterOut;
                    final = m_fxWaveShaper.Process(final);

                    // Pan after modulation is clamped to 0..1; pan 1 gives l_coeff 1 and r_coeff
                    // 0, pan 0 the reverse, and 0.5 about 0.708 on both.
                    float pan = m_patch.Pan;
                    pan += env1Mod * modEnv1OnPan;
                    pan += env2Mod * modEnv2OnPan;
                    pan += 2 * ((float)lfo - 0.5f) * modLFO1OnPan;
                    pan += 2 * ((float)lfo2 - 0.5f) * modLFO2OnPan;
                    if (pan < 0) pan = 0;
                    if (pan > 1) pan = 1;

                    // p left
                    float xx = pan;
                    // Both sides use the same curve, left fed with pan and right with 1 - pan.
                    float pl = xx;
                    // calculate left output L
                    float l_coeff = m_panScale * pl * pl + (1.0f - m_panScale) * pl;
                    // p right
                    xx = 1 - pan;
                    float pr = xx;
                    // calculate right output R
                    float r_coeff = m_panScale * pr * pr + (1.0f - m_panScale) * pr;

                    // Sample-and-hold downsampling: only frames whose index is a multiple of
                    // Downsampling refresh the held value. With Downsampling 4, frames 0, 4 and 8
                    // take a new value and the frames between repeat it; 1 refreshes every frame.
                    // The pan gains are still computed fresh every frame.
                    if (m_index % m_patch.Downsampling == 0)
                    {
                        m_lastOutput = final;
                    }
                    // FinalGain and velocity scale the held value on every frame.
                    float downsampledOutput = m_lastOutput * m_patch.FinalGain * m_startVelocity;
                    data[i * 2] += downsampledOutput * l_coeff;
                    data[i * 2 + 1] += downsampledOutput * r_coeff;

                    //advance the phase
                    for (int oscIndex = 0; oscIndex < 4; oscIndex++)
                        if (m_patch.OscShapes[oscIndex] != OscShape.Noise)
                            m_osc[oscIndex].UpdatePhase();
                    // Phases advance after the frame's output is written, once per frame, for
                    // every non-noise oscillator and for the sample oscillator when in use.
                    if (m_patch.Sample1Shape != SampleShape.None)
                        m_sampleOsc.UpdatePhase();

                    // Fires once per note at this exact index, using the amp-envelope time sum
                    // from Init; it does not stop output by itself.
                    if (m_index == m_numVoiceSamples)
                    {
                        m_patch.RaiseEvent("patch", "end voice", null);
                    }
                }
                else
                {
                    data[i * 2] += 0;
                    data[i * 2 + 1] += 0;
                }

                // Advances on silent frames past the cap as well, so m_index keeps counting frames
                // since Start.
                m_index++;
            }
        }

        /// <summary>
        /// Every envelope is released; IsFinished depends only on the amp envelope becoming
        /// idle.
        /// </summary>
        public override void Stop(StopVoiceParams stopParams)
        {
            // Does nothing if Init has not run; the envelopes are created together in Init, so
            // checking one covers all.
            if (m_adshrAmp != null)
            {
                m_adshrAmp.Gate(false);
                m_adsr1.Gate(false);
                m_adsr2.Gate(false);
                m_adsrFilter1.Gate(false);
                m_adsrFilter2.Gate(false);
                m_adsrFilter3.Gate(false);
                m_adsrFilter4.Gate(false);
            }
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Reports 0 whatever the voice is producing.
        /// </summary>
        public override float GetLevel()
        {
            return 0f;
        }

        /// <summary>
        /// Needs Init first, since it reads m_adshrAmp without a null check.
        /// </summary>
        public override bool IsFinished()
        {
            return (m_adshrAmp.GetState() == ADSHR.State.ADSR_ENV_IDLE);
        }

        #endregion
    }
}
