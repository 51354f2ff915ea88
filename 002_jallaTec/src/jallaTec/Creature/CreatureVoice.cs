/*
 * Call order is Init, then Start, then repeated Process calls, then Stop. Init builds this voice's
 * oscillator, LFOs, filter and reverb from a CreaturePatch. Start reads Pitch and Velocity and
 * keys on the envelopes, which belong to the patch rather than to the voice, so every voice
 * playing the same patch shares and ticks them. Process ticks those envelopes once per stereo
 * frame and uses them to drive the sources, then reverb, formants, low-pass and a pan law, adding
 * the result into the buffer. Stop keys the envelopes off and mutes the reverb.
 */
using System;
using System.Linq;
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Creature
{
    /// <summary>
    /// Renders one creature call per Start: a wavetable or noise source plus a glottal pulse,
    /// shaped by the shared patch's envelopes, then formants, low-pass, reverb and pan. Stops
    /// adding output after the patch duration (reverb tail included) and raises "sound finished" once.
    /// </summary>
    public class CreatureVoice : Voice
    {
        ///The patch passed to this voice's Init
        private CreaturePatch m_patch = null;

        //Sound sources
        private WaveTableOsc m_osc1 = new WaveTableOsc();
        private Noise m_noise1 = new Noise();

        /// <summary>
        /// It is ticked separately for each oscillator's frequency, so oscillator 1 and oscillator
        /// 2 get different turbulence values within one frame; with a Noise source for oscillator 1
        /// it is ticked only once per frame.
        /// </summary>
        private Noise m_turbulenceNoise = new Noise();//Used to generate turbulence
        /// <summary>
        /// These static tables are shared by every voice; Init stores a Clone in m_osc1, so
        /// SetFrequency and UpdatePhase in Process act on that clone and not on the static field.
        /// </summary>
        private static WaveTableOsc sineOsc = WaveUtils.sineOsc();
        private static WaveTableOsc sawOsc = WaveUtils.sawOsc();
        private static WaveTableOsc triangleOsc = WaveUtils.triangleOsc();
        private static WaveTableOsc pulseOsc = WaveUtils.pulseOsc();

        private LFO m_amLFO;//Amplitude modulation
        private LFO m_fmLFO;//Frequency modulation
        private MultiModeFilter m_lowpassFilter;//Filter

        /// <summary>
        /// Static, so all voices share one glottal pulse: each voice's Process sets its frequency
        /// and shape and ticks it, and every Init sets its type again.
        /// </summary>
        private static GlottalPulse glottalPulse = new GlottalPulse();
        /// <summary>
        /// Set in Init as SampleRate times GetPatchDuration, truncated to an int: 2.5 s at 44100 Hz
        /// gives 110250 frames.
        /// </summary>
        private int m_numSamples;//Duration of the sound
        /// <summary>
        /// Counts every frame from offset onward in Process, including frames after the sound has
        /// ended, so it keeps growing past m_numSamples.
        /// </summary>
        private uint m_index;//Keeps track of how many samples have elapsed
        /// <summary>
        /// Read from the start parameters and added to MainTuning, so it shifts both oscillators by
        /// the same number of cents.
        /// </summary>
        private float m_startPitch=0;
        private float m_startVelocity = 1;

        //Formants
        private Bandpass m_formant1 = new Bandpass();
        private Bandpass m_formant2 = new Bandpass();
        private Bandpass m_formant3 = new Bandpass();
        private Bandpass m_formant4 = new Bandpass();
        private Bandpass m_formant5 = new Bandpass();

        //Reverb
        private Reverb m_reverb;
        //Panning
        static float PAN_LAW_ATTENUATION = -3.0f;
        /// <summary>
        /// With -3 dB, 10^(-3/20) is about 0.708, so the scale is 2 - 4 * 0.708, about -0.832; the
        /// quadratic pan law in Process then gives about 0.708 per side at centre and 1 at full
        /// pan.
        /// </summary>
        static float m_panScale = 2.0f - 4.0f * (float)Math.Pow(10, (PAN_LAW_ATTENUATION) / 20.0);

        /// <summary>
        /// Must run before Start and Process, which use m_patch and the LFOs, filter and reverb
        /// created here.
        /// </summary>
        public override void Init(Patch patch)
        {
            // The patch field is per voice, but all voices of one patch share and tick the same
            // envelope objects.
            m_patch = (CreaturePatch)patch;

            //duration in samples of the sound that will be played: the envelopes end after
            //Duration, and the reverb rings on over the tail that GetPatchDuration adds
            m_numSamples = (int)(Settings.SampleRate * m_patch.GetPatchDuration());

            //Set oscillator shape
#region switch
            if (m_patch.Osc1Shape == OscShape.Noise)
                m_noise1 = new Noise();
            else if (m_patch.Osc1Shape == OscShape.Sine)
                m_osc1 = sineOsc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Saw)
                m_osc1 = sawOsc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Pulse)
                m_osc1 = pulseOsc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Triangle)
                m_osc1 = triangleOsc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalAh1)
                m_osc1 = CreaturePatch.vocalAh1Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalIh1)
                m_osc1 = CreaturePatch.vocalIh1Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalOh1)
                m_osc1 = CreaturePatch.vocalOh1Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalAh2)
                m_osc1 = CreaturePatch.vocalAh2Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalIh2)
                m_osc1 = CreaturePatch.vocalIh2Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalOh2)
                m_osc1 = CreaturePatch.vocalOh2Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalAh3)
                m_osc1 = CreaturePatch.vocalAh3Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalIh3)
                m_osc1 = CreaturePatch.vocalIh3Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.VocalOh3)
                m_osc1 = CreaturePatch.vocalOh3Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Cat1)
                m_osc1 = CreaturePatch.waveCat1Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Cat2)
                m_osc1 = CreaturePatch.waveCat2Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Cat3)
                m_osc1 = CreaturePatch.waveCat3Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Monkey1)
                m_osc1 = CreaturePatch.waveMonkey1Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Monkey2)
                m_osc1 = CreaturePatch.waveMonkey2Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Monkey3)
                m_osc1 = CreaturePatch.waveMonkey3Osc.Clone();
            else if (m_patch.Osc1Shape == OscShape.Baby)
                m_osc1 = CreaturePatch.waveBabyOsc.Clone();
            else if (m_patch.Osc1Shape == OscShape.NewCat)
            {
                m_osc1 = CreaturePatch.waveCatOsc.Clone();
            }
            else if (m_patch.Osc1Shape == OscShape.CatAngry)
            {
                m_osc1 = CreaturePatch.waveCatAngryOsc.Clone();
            }
            else if (m_patch.Osc1Shape == OscShape.NewMonkey)
            {
                m_osc1 = CreaturePatch.waveMonkeyOsc.Clone();
            }
            else if (m_patch.Osc1Shape == OscShape.Seagull)
            {
                m_osc1 = CreaturePatch.waveSeagullOsc.Clone();
            }
#endregion
            // A shape that matches no branch leaves m_osc1 as it was, and a Noise shape replaces
            // only m_noise1. Because glottalPulse is static, setting its type here affects every
            // voice.
            glottalPulse.SetType(GlottalPulse.GlottisType.Female);

            //Amplitude modulation
            m_amLFO = new LFO();
            // This is only the starting rate; Process replaces Pitch every frame, moving between
            // AMMinFreq and AMMaxFreq with AMFreqEnvelope.
            m_amLFO.Pitch = m_patch.AMMinFreq;
            m_amLFO.Waveform = m_patch.AMShape;
            m_amLFO.Amplitude = 1;
            m_amLFO.FadeIn = 0;
            m_amLFO.Phase = 0;
            m_amLFO.Pol = LFO.Polarity.Bipolar;

            //Frequency modulation 
            m_fmLFO = new LFO();
            // A pitch of 100 holds only until the first rendered frame, when Process sets Pitch
            // and Amplitude from the Osc1 frequency and FM envelopes.
            m_fmLFO.Pitch = 100;
            m_fmLFO.Waveform = LFO.Shape.Random;
            m_fmLFO.Amplitude = 1;
            m_fmLFO.FadeIn = 0;
            m_fmLFO.Phase = 0;
            m_fmLFO.Pol = LFO.Polarity.Bipolar;

            //Filter
            m_lowpassFilter = new MultiModeFilter(MultiModeFilter.Type.Lpf_2pole_12db);
            // Fc gets the raw patch cutoff here, but Process replaces it every frame with the
            // cutoff divided by SampleRate and clipped to 0..1 before any sample is filtered.
            m_lowpassFilter.Fc = m_patch.Cutoff;
            m_lowpassFilter.Q = m_patch.Resonance;

            // The reverb levels come from the patch only here; in Process, ReverbSwitch only
            // decides whether samples pass through the reverb.
            m_reverb = new Reverb();
            m_reverb.Dry = m_patch.ReverbDryLevel;
            m_reverb.Wet = m_patch.ReverbWetLevel;
            m_reverb.RoomSize = m_patch.RoomSize;
            m_reverb.Damp = m_patch.ReverbDamping;
            m_reverb.Width = m_patch.ReverbWidth;
        }

        /// <summary>
        /// Called when the sound begins to play.
        /// </summary>
        public override void Start(StartVoiceParams startParams)
        {
            //Start parameters
            object pitch;
            // Both keys must be present and must hold boxed floats, because each value is unboxed
            // straight to float.
            startParams.StartParameters.TryGetValue("Pitch", out pitch);
            m_startPitch = (float)pitch;

            object velocity;
            startParams.StartParameters.TryGetValue("Velocity", out velocity);
            m_startVelocity = (float)velocity;

            //Initialize counter
            m_index = 0;

            //Retrigger LFOs
            m_amLFO.Retrigger();
            // Both LFOs restart on every Start, so each call begins its modulation afresh.
            m_fmLFO.Retrigger();

            //Open envelopes
            m_patch.AMAmpEnvelope.KeyOn = true;
            // These envelopes are fields of the patch, so keying them on restarts them for every
            // voice that shares this patch, and every playing voice ticks the same objects.
            m_patch.AMFreqEnvelope.KeyOn = true;
            m_patch.Osc1AmpEnvelope.KeyOn = true;
            m_patch.Osc1FreqEnvelope.KeyOn = true;
            m_patch.Osc2AmpEnvelope.KeyOn = true;
            m_patch.Osc2FreqEnvelope.KeyOn = true;
            m_patch.Osc2OpeningEnvelope.KeyOn = true;
            m_patch.Osc2ClosingEnvelope.KeyOn = true;
            m_patch.FMAmpEnvelope.KeyOn = true;
            m_patch.PanEnvelope.KeyOn = true;
            m_patch.Formant1FreqEnv.KeyOn = true; ;
            m_patch.Formant2FreqEnv.KeyOn = true; ;
            m_patch.Formant3FreqEnv.KeyOn = true; ;
            m_patch.Formant4FreqEnv.KeyOn = true; ;
            m_patch.Formant5FreqEnv.KeyOn = true; ;

            //Set Envelopes Duration
            m_patch.AMAmpEnvelope.Duration = m_patch.Duration;
            // Duration is set again on each Start, which undoes the Duration of 1 that Stop leaves
            // behind.
            m_patch.AMFreqEnvelope.Duration = m_patch.Duration;
            m_patch.Osc1AmpEnvelope.Duration = m_patch.Duration;
            m_patch.Osc1FreqEnvelope.Duration = m_patch.Duration;
            m_patch.Osc2AmpEnvelope.Duration = m_patch.Duration;
            m_patch.Osc2FreqEnvelope.Duration = m_patch.Duration;
            m_patch.Osc2OpeningEnvelope.Duration = m_patch.Duration;
            m_patch.Osc2ClosingEnvelope.Duration = m_patch.Duration;
            m_patch.FMAmpEnvelope.Duration = m_patch.Duration;
            m_patch.PanEnvelope.Duration = m_patch.Duration;
            m_patch.Formant1FreqEnv.Duration = m_patch.Duration;
            m_patch.Formant2FreqEnv.Duration = m_patch.Duration;
            m_patch.Formant3FreqEnv.Duration = m_patch.Duration;
            m_patch.Formant4FreqEnv.Duration = m_patch.Duration;
            m_patch.Formant5FreqEnv.Duration = m_patch.Duration;
        }

        //No additional parameters
        public override void UpdateInternals()
        {
            
        }

        /// <summary>
        /// Here is where the creature will be rendered.
        /// </summary>
        /// <param name="offset">The number of sample frames prior to the current sample frame block that are currently silent.</param>
        /// <param name="data">An array of floating point values to which Render must apply.</param>
        /// <param name="channels">The number of channels for the current sample frame(s).</param>
        public override void Process(uint offset, ref float[] data, int channels)
        {
            //From 0 to offset, nothing is rendered
            for (int i = 0; i < offset; i++)
            {
                // Frames before offset are left as they are. The buffer is read as interleaved
                // stereo, with left at i*2 and right at i*2+1, and channels is not used. Output is
                // added rather than assigned, so whatever is already in data is kept.
                data[i * 2] += 0;
                data[i * 2 + 1] += 0;
            }

            //From offset to number of samples, the creature is rendered
            for (int i = (int)offset; i < (data.Length / 2); i++)//data.length/2 = number of samples
            {
                // A full frame is rendered only while m_index is below m_numSamples; the else
                // branch handles every frame after that.
                if (m_index < m_numSamples)
                {
                    //Calculate params
                    float amFreq = m_patch.AMFreqEnvelope.Tick();
                    // Every envelope is ticked once per rendered frame, even one whose value goes
                    // unused, such as the Osc1 frequency envelope when oscillator 1 is Noise.
                    float amLevel = m_patch.AMAmpEnvelope.Tick();
                    float osc1AmpEnvelope = m_patch.Osc1AmpEnvelope.Tick();
                    float osc1FreqEnvelope = m_patch.Osc1FreqEnvelope.Tick();
                    float osc2AmpEnvelope = m_patch.Osc2AmpEnvelope.Tick();
                    float osc2FreqEnvelope = m_patch.Osc2FreqEnvelope.Tick();
                    float opening = m_patch.Osc2OpeningEnvelope.Tick();
                    float closing = m_patch.Osc2ClosingEnvelope.Tick();
                    float fmLevel = m_patch.FMAmpEnvelope.Tick();
                    float panning = m_patch.PanEnvelope.Tick();
                    float formant1 = m_patch.Formant1FreqEnv.Tick();
                    float formant2 = m_patch.Formant2FreqEnv.Tick();
                    float formant3 = m_patch.Formant3FreqEnv.Tick();
                    float formant4 = m_patch.Formant4FreqEnv.Tick();
                    // The envelope values below act as positions between each Min and Max: 0 gives
                    // Min, 1 gives Max and 0.5 the midpoint, so AMMinFreq 2 and AMMaxFreq 10 at
                    // 0.5 give an AM rate of 6.
                    float formant5 = m_patch.Formant5FreqEnv.Tick();

                    //Set AM LFO Frequency
                    m_amLFO.Pitch = m_patch.AMMinFreq + amFreq * (m_patch.AMMaxFreq - m_patch.AMMinFreq);
                    //Tick amLFO
                    float am = m_amLFO.Tick();

                    //Calculate FM LFO params
                    m_fmLFO.Pitch = osc1FreqEnvelope * (1 - m_patch.Smoothness);
                    // The FM envelope sets the depth of the random LFO. Its rate follows the Osc1
                    // frequency envelope scaled by 1 - Smoothness, so a Smoothness of 1 gives a
                    // rate of 0.
                    m_fmLFO.Amplitude = fmLevel;

                    //Tick FM LFO
                    float fm = m_fmLFO.Tick();

                    // The pitch is used below as 2^(pitch/1200), so it counts in cents: 1200
                    // doubles both oscillator frequencies and -1200 halves them.
                    float pitch = m_patch.MainTuning;//Global pitch of the sound
                    pitch += m_startPitch;

                    float mixTotal = 0;//Total between both oscillators outputs
                    //Input for the oscillator 1
                    float osc1Amp = (osc1AmpEnvelope + amLevel * am) * m_patch.Osc1Level;
                    // The AM swing is added to each amplitude envelope before the level is
                    // applied: envelope 0.5, amLevel 0.2 and am -1 give 0.3 times the oscillator
                    // level.
                    float osc2Amp = (osc2AmpEnvelope + amLevel * am) * m_patch.Osc2Level;

                    //If oscillator 1 is a noise generator-> there is no frequency to be calculated
                    if (m_patch.Osc1Shape == OscShape.Noise)
                    {
                        // A noise source has no frequency, so FM, turbulence and tuning affect
                        // only oscillator 2 in this case.
                        mixTotal += osc1Amp * m_noise1.Tick();
                    }
                    else//If it's an oscillator
                    {
                        // The oscillator 1 frequency is built in Hz, then FM and turbulence are
                        // added in Hz before the cents tuning multiplies the total.
                        float osc1Freq = m_patch.Osc1MinFreq
                            + osc1FreqEnvelope * (m_patch.Osc1MaxFreq - m_patch.Osc1MinFreq);

                        osc1Freq += fm * m_patch.FMAmount;//FM effect
                        osc1Freq += m_turbulenceNoise.Tick() * m_patch.Breathiness;//Turbulence effect
                        osc1Freq *= (float)Math.Pow(2.0, pitch / 1200f);//Tuning

                        // This converts Hz to a fraction of the sample rate, so 441 Hz at 44100 Hz
                        // becomes 0.01; the clip then keeps the value within 0..1.
                        osc1Freq /= Settings.SampleRate;
                        //clip
                        if (osc1Freq < 0)
                            osc1Freq = 0;
                        if (osc1Freq > 1)
                            osc1Freq = 1;

                        // GetOutput reads the current table sample; UpdatePhase, near the end of
                        // the frame, advances the phase only after the output has been written.
                        m_osc1.SetFrequency(osc1Freq);
                        mixTotal += osc1Amp * m_osc1.GetOutput();
                    }
                    //Oscillator 2
                    float osc2Freq = m_patch.Osc2MinFreq
                        + osc2FreqEnvelope * (m_patch.Osc2MaxFreq - m_patch.Osc2MinFreq);
                    // These are the same FM, turbulence and tuning steps as oscillator 1, but the
                    // result stays in Hz.
                    osc2Freq += fm * m_patch.FMAmount;//FM effect
                    osc2Freq += m_turbulenceNoise.Tick() * m_patch.Breathiness;//Turbulence effect
                    osc2Freq *= (float)Math.Pow(2.0, pitch / 1200f);//Tuning
                    //clip
                    if (osc2Freq < 0)
                        osc2Freq = 0;
                    // Unlike oscillator 1, this frequency is not divided by SampleRate; it is
                    // clipped to 0..22050 Hz and passed to the glottal pulse in Hz.
                    if (osc2Freq > 22050)
                        osc2Freq = 22050;

                    glottalPulse.SetFrequency(osc2Freq);
                    // An opening value of 1 becomes a shape value of 0.1, and a closing value of 1
                    // becomes 0.2.
                    float opening2 = opening * 0.1f;
                    float closing2 = closing * 0.2f;
                    glottalPulse.SetShape(opening2, closing2);
                    // 0.5 is subtracted from each pulse sample before osc2Amp weights it.
                    float glottalPulseTick = glottalPulse.Tick() - 0.5f;

                    mixTotal += osc2Amp * glottalPulseTick;

                    //Reverb
                    if (m_patch.ReverbSwitch == Switch.On)
                        mixTotal = m_reverb.Tick(mixTotal);

                    // Reverb is applied to the raw source mix before the formants and the
                    // low-pass, so those stages also shape the reverb tail; with ReverbSwitch off,
                    // m_reverb is not ticked at all.
                    float out2;
                    //Tract Section
                    if (m_patch.TractSwitch == Switch.On)
                    {
                        //Formant Section
                        float f1Freq = m_patch.F1MinFreq + formant1 * (m_patch.F1MaxFreq - m_patch.F1MinFreq);
                        // All five formant centres use the same Min/Max interpolation as the
                        // oscillators.
                        float f2Freq = m_patch.F2MinFreq + formant2 * (m_patch.F2MaxFreq - m_patch.F2MinFreq);
                        float f3Freq = m_patch.F3MinFreq + formant3 * (m_patch.F3MaxFreq - m_patch.F3MinFreq);
                        float f4Freq = m_patch.F4MinFreq + formant4 * (m_patch.F4MaxFreq - m_patch.F4MinFreq);
                        float f5Freq = m_patch.F5MinFreq + formant5 * (m_patch.F5MaxFreq - m_patch.F5MinFreq);

                        m_formant1.SetFrequency(f1Freq);
                        m_formant2.SetFrequency(f2Freq);
                        m_formant3.SetFrequency(f3Freq);
                        m_formant4.SetFrequency(f4Freq);
                        m_formant5.SetFrequency(f5Freq);

                        // The five bandpass filters run in parallel on the same input and are
                        // summed with their patch levels; a level of 0 silences that formant, but
                        // its filter is still ticked.
                        out2 = m_patch.Formant1Level * m_formant1.Tick(mixTotal)
                            + m_patch.Formant2Level * m_formant2.Tick(mixTotal)
                            + m_patch.Formant3Level * m_formant3.Tick(mixTotal)
                            + m_patch.Formant4Level * m_formant4.Tick(mixTotal)
                            + m_patch.Formant5Level * m_formant5.Tick(mixTotal);
                    }
                    else//Bypass this section
                        out2 = mixTotal;

                    //Filter Cutoff value
                    float cutoff = m_patch.Cutoff;

                    // A cutoff of 2205 Hz at 44100 Hz becomes 0.05, and any cutoff at or above
                    // SampleRate is clipped to 1.
                    cutoff /= Settings.SampleRate;//In order to clip it properly
                    //clip
                    if (cutoff < 0)
                        cutoff = 0;
                    if (cutoff > 1)
                        cutoff = 1;

                    m_lowpassFilter.Fc = cutoff;

                    //Filter resonance value
                    float resonance = m_patch.Resonance;
                    //clip
                    if (resonance <= 0)
                        resonance = 0.001f;
                    // Resonance is kept within 0.001..4, so a zero or negative patch value becomes
                    // 0.001.
                    if (resonance > 4)
                        resonance = 4;

                    m_lowpassFilter.Q = resonance;

                    // Cutoff and resonance are read from the patch on every frame, so a change to
                    // the patch takes effect on the next frame.
                    out2 = m_lowpassFilter.Process(out2);

                    //Panning law
                    float pan = panning;
                    // The pan envelope value is clipped to 0..1; 1 sends everything to the left
                    // channel and 0 everything to the right.
                    if (pan < 0)
                        pan = 0;
                    if (pan > 1)
                        pan = 1;

                    float panL = pan;
                    float panR = 1 - pan;

                    // Gain is scale*p² + (1-scale)*p. At p = 0.5 this is -0.832*0.25 + 1.832*0.5,
                    // about 0.708; at p = 1 it is 1, and at p = 0 it is 0.
                    float gainL = m_panScale * panL * panL + (1 - m_panScale) * panL;
                    float gainR = m_panScale * panR * panR + (1 - m_panScale) * panR;
                    // The velocity taken from Start scales the whole output together with
                    // FinalGain.
                    float space = out2 * m_patch.FinalGain * m_startVelocity;

                    data[i * 2] += space * gainL;
                    data[i * 2 + 1] += space * gainR;

                    //If the primary sound source is an oscillator, it udpates its phase
                    if (m_patch.Osc1Shape != OscShape.Noise)
                        m_osc1.UpdatePhase();

                    // m_index advances only after the frame has been written and the oscillator
                    // phase has moved.
                    m_index++;
                }
                else//Creature has finishing
                {
                    data[i * 2] += 0;
                    data[i * 2 + 1] += 0;

                    // m_index keeps counting past m_numSamples, so this equality holds on one
                    // frame only and the event is raised once per Start.
                    if (m_index == m_numSamples)
                    {
                        m_patch.RaiseEvent("patch", "sound finished", null);
                    }
                    m_index++;
                }
            }
        }

        /// <summary>
        /// Stops the voice
        /// </summary>
        public override void Stop(StopVoiceParams stopParams)
        {
            //Close envelopes
            m_patch.AMAmpEnvelope.KeyOn = false;
            // These are the same shared patch envelopes, so keying them off affects every voice
            // playing this patch.
            m_patch.AMFreqEnvelope.KeyOn = false;
            m_patch.Osc1AmpEnvelope.KeyOn = false;
            m_patch.Osc1FreqEnvelope.KeyOn = false;
            m_patch.Osc2AmpEnvelope.KeyOn = false;
            m_patch.Osc2FreqEnvelope.KeyOn = false;
            m_patch.Osc2OpeningEnvelope.KeyOn = false;
            m_patch.Osc2ClosingEnvelope.KeyOn = false;
            m_patch.FMAmpEnvelope.KeyOn = false;
            m_patch.PanEnvelope.KeyOn = false;
            m_patch.Formant1FreqEnv.KeyOn = false;
            m_patch.Formant2FreqEnv.KeyOn = false;
            m_patch.Formant3FreqEnv.KeyOn = false;
            m_patch.Formant4FreqEnv.KeyOn = false;
            m_patch.Formant5FreqEnv.KeyOn = false;

            //Set envelopes dur to 1
            m_patch.AMAmpEnvelope.Duration = 1;
            // A Duration of 1 stays in place until the next Start restores the patch Duration.
            m_patch.AMFreqEnvelope.Duration = 1;
            m_patch.Osc1AmpEnvelope.Duration = 1;
            m_patch.Osc1FreqEnvelope.Duration = 1;
            m_patch.Osc2AmpEnvelope.Duration = 1;
            m_patch.Osc2FreqEnvelope.Duration = 1;
            m_patch.Osc2OpeningEnvelope.Duration = 1;
            m_patch.Osc2ClosingEnvelope.Duration = 1;
            m_patch.FMAmpEnvelope.Duration = 1;
            m_patch.PanEnvelope.Duration = 1;
            m_patch.Formant1FreqEnv.Duration = 1;
            m_patch.Formant2FreqEnv.Duration = 1;
            m_patch.Formant3FreqEnv.Duration = 1;
            m_patch.Formant4FreqEnv.Duration = 1;
            m_patch.Formant5FreqEnv.Duration = 1;

            //Clean the buffer of the reverb when the note is OFF
            m_reverb.Mute();
        }

        /// <summary>
        /// Closes the voice
        /// </summary>
        public override void Close()
        {
            //Nothing to do here
        }

        /// <summary>
        /// Always reports a level of 0, whatever is being rendered.
        /// </summary>
        public override float GetLevel() { return 0; }
        /// <summary>
        /// Becomes true one frame before rendering ends: with m_numSamples 100 it is true from
        /// m_index 99, while Process still renders frame 99 and raises the event at 100.
        /// </summary>
        public override bool IsFinished() { return m_index >= m_numSamples - 1; }

        /// <summary>
        /// Reads each 8-byte group as one double, so a 20-byte array gives two doubles and its last
        /// 4 bytes are ignored.
        /// </summary>
        public static double[] ConvertByteToDouble(byte[] array)
        {
            double[] doubleArray = new double[array.Length / 8];
            for (int i = 0; i < doubleArray.Length; i++)
            {
                // BitConverter reads each double at byte offset i*8, in the machine's byte order.
                doubleArray[i] = BitConverter.ToDouble(array, (int)i * 8);
            }
            return doubleArray;
        }
    }
}
