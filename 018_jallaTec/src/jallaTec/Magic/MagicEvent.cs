/*
 * Plays one stored sample, chosen by particle type and sample index from the MagicPatch tables, as
 * a single stereo voice. The pitch sets a fixed read speed, and each Tick call yields one
 * interpolated, scaled and panned frame. Tick then advances the read position and sets Done once
 * it reaches the end of the sample.
 */
using System;


namespace jallaTec.Magic
{
    public class MagicEvent
    {
        static float PAN_LAW_ATTENUATION = -3.0f;
        /// <summary>
        /// This is a pan law that gives about -3 dB at the centre. 10^(-3/20) ≈ 0.708, so the scale
        /// is 2 - 2.832 ≈ -0.832; at pan 0.5 the gain is -0.832*0.25 + 1.832*0.5 ≈ 0.708, and at
        /// pan 1 it is 1.
        /// </summary>
        static float m_panScale = 2.0f - 4.0f * (float)Math.Pow(10.0, (double)PAN_LAW_ATTENUATION / 20.0f);

        float m_amp;
        float m_pan;

        float m_inc;
        
        public bool Done { get { return m_bDone; } set { m_bDone = value; } }
        bool m_bDone = false;
        float m_index;

        int m_sampleIndex = -1;
        int m_size;

        ParticlesType m_type;

        public MagicEvent(ParticlesType type, int sampleIndex, float pitch, float amp, float pan)
        {
            // Pitch is in cents. 0 reads one sample per tick, and 1200 gives an increment of 2,
            // which is an octave up.
            m_inc = (float)Math.Pow(2, pitch / 1200.0f);
            m_amp = amp;
            m_pan = pan;

            m_sampleIndex = sampleIndex;
            m_type = type;
            // m_size stays 0 for a type that matches none of these branches, so the first Tick
            // outputs silence and sets Done.
            if (m_type == ParticlesType.Fire_Sparks)
                m_size = MagicPatch.FireSparkData[m_sampleIndex].Length;
            else if (m_type == ParticlesType.Ice_Break)
                m_size = MagicPatch.IceBreakData[m_sampleIndex].Length;
            else if (m_type == ParticlesType.Rocks_Drop)
                m_size = MagicPatch.RockDropData[m_sampleIndex].Length;
            else if (m_type == ParticlesType.Rocks_Slide)
                m_size = MagicPatch.RockSlideData[m_sampleIndex].Length;
            
        }


        public void Tick(ref float outL, ref float outR)
        {
            if (m_bDone == false)
            {
                float sample1 = 0.0f, sample2 = 0.0f;

                if (m_type == ParticlesType.Fire_Sparks)
                {
                    sample1 = MagicPatch.FireSparkData[m_sampleIndex][(int)m_index];
                    sample2 = MagicPatch.FireSparkData[m_sampleIndex][(int)m_index + 1];
                }
                else if (m_type == ParticlesType.Ice_Break)
                {
                    sample1 = MagicPatch.IceBreakData[m_sampleIndex][(int)m_index];
                    sample2 = MagicPatch.IceBreakData[m_sampleIndex][(int)m_index + 1];
                }
                else if (m_type == ParticlesType.Rocks_Drop)
                {
                    sample1 = MagicPatch.RockDropData[m_sampleIndex][(int)m_index];
                    sample2 = MagicPatch.RockDropData[m_sampleIndex][(int)m_index + 1];
                }
                else if (m_type == ParticlesType.Rocks_Slide)
                {
                    sample1 = MagicPatch.RockSlideData[m_sampleIndex][(int)m_index];
                    sample2 = MagicPatch.RockSlideData[m_sampleIndex][(int)m_index + 1];
                }


                // Linear interpolation between neighbouring samples. At index 3.25 this gives s[3]
                // + 0.25*(s[4]-s[3]).
                float sample = sample1 + (sample2 - sample1) * (m_index - (int)m_index);

                sample *= m_amp;

                float lp = m_pan;
                float rp = 1 - m_pan;

                // Quadratic curve from 0 at pan 0 to 1 at pan 1. A pan of 1 gives full left and 0
                // gives full right.
                float lpan = m_panScale * lp * lp + (1.0f - m_panScale) * lp;
                float rpan = m_panScale * rp * rp + (1.0f - m_panScale) * rp;

                outL = sample * lpan;
                outR = sample * rpan;

                m_index += m_inc;
                // Stopping at size-1 keeps (int)m_index + 1 inside the array on the next read.
                if (m_index >= m_size - 1)
                    m_bDone = true;
            }
            else
            {
                outL = 0.0f;
                outR = 0.0f;
            }
        }


    }
} // namespace end
