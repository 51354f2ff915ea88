/*
 * Renders one impact or contact sound into an interleaved stereo buffer. Init builds a modal
 * resonator from modes generated from the patch settings and fixes the voice length in samples. It
 * also creates the bump or band-limited noise source that drives the resonator for contact sounds.
 * Start reads pitch and velocity and rewinds the sample counter. Process then advances that
 * counter one frame at a time: it excites the resonator, shapes and pans the result, and adds it
 * to the buffer, raising an end event on the patch at the voice's last frame.
 */
using System;
using System.Collections.Generic;

using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Impacts
{
    public class ImpactsVoice:Voice
    {
        ModalResonator m_modalOsc;

        /// <summary>
        /// Voice length in samples, fixed in Init from the patch duration. Process writes sound
        /// only while m_index is below it.
        /// </summary>
        int m_numSamples;
        int m_numVoiceSamples;
        float m_duration;

        /// <summary>
        /// Frame counter since Start. It keeps counting across Process calls and past the end of
        /// the voice.
        /// </summary>
        uint m_index = 0;

        float m_startVelocity = 1.0f;
        float m_startPitch;

        /// <summary>
        /// The patch passed to this voice's Init.
        /// </summary>
        ImpactsPatch m_patch = null;

        /// <summary>
        /// Length of the contact fade-out: 0.3 s worth of samples.
        /// </summary>
        int m_contactFadeOut = (int)(Settings.SampleRate * 0.3f);
        /// <summary>
        /// First sample of the fade-out. It is negative when the voice is shorter than the fade,
        /// and then the sound begins already partly faded.
        /// </summary>
        int m_contactFadeStart;

        /// <summary>
        /// Output scales for the two contact families: soft for the Flat noise, hard for the Bumpy
        /// signal.
        /// </summary>
        float m_softContactLevelScale = 0.2f;
        float m_hardContactLevelScale = 0.1f;


        bool m_bumpsHeightLinkedToWidth = false;
        Bumps m_bumps;
        uint m_bumpsWidth = 1;

        private BandLimitedNoise m_bandLimitedNoise;


        private static float PAN_LAW_ATTENUATION = -3.0f;
        /// <summary>
        /// Pan-law coefficient: 2 − 4 × 10^(−3/20) ≈ −0.832. With it, the quadratic gains in
        /// Process come to about 0.708 (−3 dB) at centre and 1 at full side.
        /// </summary>
        private static float m_panScale = 2.0f - 4.0f * (float)Math.Pow(10.0, PAN_LAW_ATTENUATION / 20.0);


        public override void Init(Patch patch)
        {
            // Throws InvalidCastException if handed any other patch type.
            m_patch = (ImpactsPatch)patch;

            List<Mode> m_modes = GenerateModes(m_patch);
            m_modalOsc = new ModalResonator(m_modes);
            m_modalOsc.AuxAmpScale = 1.0f;
            m_modalOsc.AuxFreqScale = 1.0f;
            // This is the same clamp GetPatchDuration uses, so the resonator's decay and the
            // computed length agree.
            m_modalOsc.AuxDampScale = Math.Max(m_patch.ModalDamping, ImpactsPatch.MinModalDamping);

           
            m_duration = m_patch.GetPatchDuration(m_modes);            
          
            // Converts seconds to samples, truncated; e.g. 1 s at a 48000 Hz rate gives 48000
            // samples.
            m_numSamples = (int)(Settings.SampleRate * m_duration);
            m_numVoiceSamples = m_numSamples;

            m_contactFadeStart = m_numSamples - m_contactFadeOut;

            ContactType contactType = m_patch.ContactType;
            // Only the generator for the ContactType seen here is built, whatever ContactSwitch
            // is. Process chooses again from the live ContactType, so that value must not move to
            // the other family while this voice plays, or the field it reads is null.
            switch (contactType)
            {
                case ContactType.Bumpy1:
                    {
                        m_bumps = new Bumps(5, m_bumpsWidth, m_bumpsHeightLinkedToWidth);
                    }break;
                case ContactType.Bumpy2:
                    {
                        m_bumps = new Bumps(20, m_bumpsWidth, m_bumpsHeightLinkedToWidth);
                    }break;
                case ContactType.Bumpy3:
                    {
                        m_bumps = new Bumps(300, m_bumpsWidth, m_bumpsHeightLinkedToWidth);
                    } break;

                case ContactType.Flat1:
                    {
                        m_bandLimitedNoise = new BandLimitedNoise(100, 140);
                    } break;
                case ContactType.Flat2:
                    {
                        m_bandLimitedNoise = new BandLimitedNoise(200, 400);
                    } break;
                case ContactType.Flat3:
                    {
                        m_bandLimitedNoise = new BandLimitedNoise(200, 1000);
                    } break;
            }
        }

        public static List<Mode> GenerateModes(ImpactsPatch patch)
        {
            // A fixed seed per ModalVariation means the same patch settings always produce the
            // same modes; e.g. variation 3 seeds 60000.
            Random rand = new Random(patch.ModalVariation * 20000);

            List<Mode> modes = new List<Mode>();

            // settings for different types
            ModalSettings settings = new ModalSettings();

            ModalSettings metal1 = new ModalSettings(2, 5,
                2452, 3562,
                0.001f, 1.0f,
                5, 14,
                false, 0.2f, 1.0f, 4, 500, 1.0f);

            ModalSettings metal2 = new ModalSettings();
            metal2.m_minModes = 10;
            metal2.m_maxModes = 27;
            metal2.m_minFreq = 232;
            metal2.m_maxFreq = 6004;
            metal2.m_minAmp = 0.001f;
            metal2.m_maxAmp = 1.0f;
            metal2.m_minDamp = 10;
            metal2.m_maxDamp = 47;
            metal2.m_bNoiseOn = false;

            metal2.m_noiseAmplitude = 1.0f;
            metal2.m_noiseAttenuation = 4;
            metal2.m_noiseDuration = 0.2f;
            metal2.m_noiseCenterFrequency = 500;
            metal2.m_noiseResonance = 1.0f;

            ModalSettings metal3 = new ModalSettings();
            metal3.m_minModes = 10;
            metal3.m_maxModes = 27;
            metal3.m_minFreq = 10;
            metal3.m_maxFreq = 454;
            metal3.m_minAmp = 0.001f;
            metal3.m_maxAmp = 0.467f;
            metal3.m_minDamp = 3;
            metal3.m_maxDamp = 5;
            metal3.m_bNoiseOn = false;

            metal3.m_noiseAmplitude = 1.0f;
            metal3.m_noiseAttenuation = 4;
            metal3.m_noiseDuration = 0.2f;
            metal3.m_noiseCenterFrequency = 500;
            metal3.m_noiseResonance = 1.0f;

            ModalSettings wood1 = new ModalSettings();
            wood1.m_minModes = 10;
            wood1.m_maxModes = 20;
            wood1.m_minFreq = 232;
            wood1.m_maxFreq = 676;
            wood1.m_minAmp = 0.001f;
            wood1.m_maxAmp = 1.0f;
            wood1.m_minDamp = 27;
            wood1.m_maxDamp = 71;
            wood1.m_bNoiseOn = true;

            wood1.m_noiseAmplitude = 1.0f;
            wood1.m_noiseAttenuation = 4;
            wood1.m_noiseDuration = 0.2f;
            wood1.m_noiseCenterFrequency = 500;
            wood1.m_noiseResonance = 1.0f;

            // Mod1Shape picks a settings object by name as written: Metal1 uses metal2, Metal2
            // uses metal3, Glass1 uses metal1 and Wood1 uses wood1. Plastic uses none of them.
            if (patch.Mod1Shape == ModalShape.Metal1)
            {
                settings = metal2;
            }
            if (patch.Mod1Shape == ModalShape.Metal2)
            {
                settings = metal3;
            }
            if (patch.Mod1Shape == ModalShape.Glass1)
            {
                settings = metal1;
            }
            if (patch.Mod1Shape == ModalShape.Wood1)
            {
                settings = wood1;
            }


            if (patch.Mod1Shape == ModalShape.Plastic)
            {
                int numModes = 5;

                // Plastic gets five modes near multiples of 100 Hz. Mode i has a frequency in
                // [i·100+40, i·100+60), e.g. 140–160 Hz for i = 1. Its amplitude is 1/i plus up to
                // 0.1, capped at 1, and its damping lies in [3, 10).
                for (int i = 1; i <= numModes; i++)
                {
                    float freq = i * 100 + 40 + (float)rand.NextDouble() * 20;
                    float amp = 1 / (float)i + (float)rand.NextDouble() * 0.1f;
                    if (amp > 1.0f) amp = 1.0f;
                    float damp = 3 + (float)(rand.NextDouble() * 7);
                    Mode mode = new Mode(freq, damp, amp);
                    modes.Add(mode);
                }
      
            }
            else
            {
                // generate modes randomly
                int numModes = settings.m_minModes + (rand.Next(settings.m_maxModes - settings.m_minModes));

                // The mode count is m_minModes plus Next(max − min), so it goes up to m_maxModes −
                // 1, e.g. 10 to 26 for metal2. Each mode then draws frequency, amplitude and
                // damping uniformly within its range.
                for (int i = 0; i < numModes; i++)
                {
                    float freq = settings.m_minFreq + (float)(rand.NextDouble() * (settings.m_maxFreq - settings.m_minFreq));
                    float amp = settings.m_minAmp + (float)(rand.NextDouble() * (settings.m_maxAmp - settings.m_minAmp));                 
                    float damp = settings.m_minDamp + (float)(rand.NextDouble() * (settings.m_maxDamp - settings.m_minDamp));

                    Mode mode = new Mode(freq,damp,amp);
                    modes.Add(mode);
                }
            }
            return modes;
        }

        /// <summary>
        /// Pitch and Velocity must both be in StartParameters as boxed floats. A missing key leaves
        /// value null and the unboxing cast throws, and so does a boxed double.
        /// </summary>
        public override void Start(StartVoiceParams startParams)
        {
            object value;
            startParams.StartParameters.TryGetValue("Pitch", out value);
            m_startPitch = (float)value;

            startParams.StartParameters.TryGetValue("Velocity", out value);
            m_startVelocity = (float)value;

            // Rewinding to 0 re-triggers the impulse and restarts the fade and end-event timing.
            m_index = 0;
        }

        public override void UpdateInternals()
        {
          
        }

        /// <summary>
        /// Treats data as left/right pairs, with frame i at data[i*2] and data[i*2+1]. Only frames
        /// from offset up to data.Length/2 get sound; frames before offset are left unchanged.
        /// </summary>
        public override void Process(uint offset, ref float[] data, int channels)
        {
            for (int i = 0; i < offset; i++)
            {
                data[i * 2] += 0.0f;
                data[i * 2 + 1] += 0.0f;
            }

            for (int i = (int)offset; i < data.Length / 2; i++)
            {
                if (m_index < m_numSamples)
                {
                    float sample = 0;

                    // IMPACT
                    if(m_patch.ContactSwitch == Switch.Off)
                    {
                        // Positive tuning lowers the pitch: ModalTuning 1200 gives 2^(−1200/1200)
                        // = 0.5. Glass1 halves the cents, so the same setting gives about 0.707.
                        float freqScale = -m_patch.ModalTuning;

                        if (m_patch.Mod1Shape == ModalShape.Glass1)
                        {
                            freqScale  = freqScale / 2;
                        }

                        m_modalOsc.AuxFreqScale = (float)Math.Pow(2, freqScale / 1200);

                        float modulation = m_patch.ModalModulation;
                        if (m_patch.Mod1Shape == ModalShape.Metal2)
                        {
                            modulation *= 0.7f;
                        }

                        // Adds a 5 Hz vibrato (sin of π·10·t) with a depth of ±0.1 × modulation.
                        // For Metal2 the depth is at most ±0.07.
                        m_modalOsc.AuxFreqScale += modulation * 0.1f * (float)Math.Sin(Math.PI * 10 * m_index / Settings.SampleRate);


                        // Keeps the factor positive; e.g. ModalTuning 4800 gives 2^−4 = 0.0625,
                        // which is raised to 0.1.
                        if (m_modalOsc.AuxFreqScale < 0.1f)
                            m_modalOsc.AuxFreqScale = 0.1f;

                        float level = m_patch.ModalLevel;

                        // The impact is excited by a single unit impulse on the first frame after
                        // Start; after that the resonator only rings out.
                        if (m_index == 0)
                        {
                            sample = m_modalOsc.Tick(1.0f) *  level;
                        }
                        else
                        {
                            sample = m_modalOsc.Tick(0.0f) * level;
                        }
                    }
         
                    // CONTACT
                    if(m_patch.ContactSwitch == Switch.On)
                    {
                        // Contact sounds drive the resonator continuously with the noise or bump
                        // signal. Tuning and modulation are not applied here, so AuxFreqScale
                        // keeps its last value.
                        switch (m_patch.ContactType)
                        {
                            case ContactType.Flat1:
                            case ContactType.Flat2:
                            case ContactType.Flat3:
                                {
                                    sample = m_modalOsc.Tick(m_bandLimitedNoise.Tick() * 0.1f) * m_softContactLevelScale;
                                } break;
                            case ContactType.Bumpy1:
                            case ContactType.Bumpy2:
                            case ContactType.Bumpy3:
                                {
                                    sample = m_modalOsc.Tick(m_bumps.Tick() * 0.1f) * m_hardContactLevelScale;
                                } break;
                        }

                        // scale per shape and contact type
                        float[,] shapeRatio = new float[,] 
                        {
                            {1,1,1.6f, 0.7f, 0.6f, 0.2f},
                            {1.8f, 1, 2, 1, 1, 0.7f},
                            {1.2f, 1, 2, 0.3f, 0.3f, 0.1f},
                            {1,1,1.7f, 0.5f, 0.5f, 0.1f},                        
                            {6,4,4,1.5f, 0.8f, 0.3f} ,                            
                        };

                        // Rows follow ModalShape order (Plastic, Metal1, Metal2, Wood1, Glass1)
                        // and columns follow ContactType order (Flat1 to Bumpy3); e.g. Glass1 with
                        // Flat1 multiplies by 6.
                        sample *= shapeRatio[(int)m_patch.Mod1Shape, (int)m_patch.ContactType];
                        
                        // fade
                        if(m_index > m_contactFadeStart)
                        {
                            // Linear fade over the last m_contactFadeOut samples. Halfway through
                            // it the gain is 0.5, and on the last sample it is 1/m_contactFadeOut.
                            float ratio = (m_index - m_contactFadeStart)/(float)m_contactFadeOut;
                            sample *= (1-ratio);
                        }
                        
                    }
                 

                    // STEREO PAN
                    float panIndex = 0.5f;
                    if (m_patch.ContactSwitch == Switch.On)
                    {
                        // panIndex feeds the left gain. RightToLeft therefore moves from full
                        // right (0) to nearly full left (1) over the voice, and LeftToRight does
                        // the reverse.
                        if (m_patch.Movement == MovementType.RightToLeft)
                        {
                            panIndex = (float)m_index / m_numSamples;
                        }
                        if (m_patch.Movement == MovementType.LeftToRight)
                        {
                            panIndex = 1.0f -(float)m_index / m_numSamples;
                        }
                    }


                    float lAmp = panIndex;
                    float rAmp = 1 - panIndex;

                    // Quadratic pan law: at a = 0.5 it gives −0.832·0.25 + 1.832·0.5 ≈ 0.708, at a
                    // = 1 it gives 1, and at 0 it gives 0.
                    float leftLevel = m_panScale * lAmp * lAmp + (1.0f - m_panScale) * lAmp;
                    float rightLevel = m_panScale * rAmp * rAmp + (1.0f - m_panScale) * rAmp;

                    float smpNum = sample * m_startVelocity;

                    // reduce level at lower damping
                    if (m_patch.ContactSwitch == Switch.Off)
                    {
                        // E.g. damping 1 divides by 3, and damping 3 or more by 1.
                        smpNum = smpNum / Math.Max(4.0f - m_patch.ModalDamping, 1.0f);
                    }

                    data[i * 2] += smpNum * leftLevel;
                    data[i * 2 + 1] += smpNum * rightLevel;

                    // Raised once per Start, on the last audible frame. For a zero-length voice
                    // the test never matches and no event is raised.
                    if (m_index == m_numVoiceSamples - 1)
                    {
                        m_patch.RaiseEvent("patch", "end voice", null);
                    }
                    
                }
                else
                {
                    data[i * 2] += 0.0f;
                    data[i * 2 + 1] += 0.0f;
                }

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
            return 0.0f;
        }

        /// <summary>
        /// The voice reports neither a level nor its own finish; its end is signalled only by the
        /// event raised in Process.
        /// </summary>
        public override bool IsFinished()
        {
            return false;
        }
    }

}
