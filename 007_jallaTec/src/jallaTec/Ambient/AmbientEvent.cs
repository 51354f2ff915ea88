/*
 * Plays one row of AmbientPatch.EventsSampleData as a one-shot stereo sound. The constructor turns
 * a cents offset into a read increment and maps the pan. Each Tick then outputs one interpolated,
 * panned sample and moves forward until the row ends, after which Done is set and Tick outputs
 * silence.
 */
using System;

namespace jallaTec.Ambient
{
    public class AmbientEvent
    {
        static float PAN_LAW_ATTENUATION = -3.0f;
        /// <summary>
        /// At -3 dB, 10^(-3/20) ≈ 0.708, so the scale is about -0.832. That gives gain 1 on the
        /// full side, 0 on the other, and about 0.708 (-3 dB) at pan 0.5.
        /// </summary>
        static float m_panScale = 2.0f - (4.0f * (float)Math.Pow(10, PAN_LAW_ATTENUATION / 20.0));

        float m_amp;
        float m_pan;
        float m_index;
        float m_inc;
        bool m_bDone;

        public bool Done
        {
            get { return m_bDone; }
            set { m_bDone = value; }
        }

        int m_sampleIndex = -1;
        int m_size;

        public AmbientEvent(int sampleIndex, float pitch, float amp, float pan)
        {
            // Pitch is in cents: 1200 gives 2.0, one octave up, and -1200 gives 0.5.
            m_inc = (float)Math.Pow(2.0f, (float)(pitch / (12.0f * 100.0f)));
            m_amp = amp;
            // The voice draws pan in the patch's -1..1 range; the pan law below takes 0..1.
            m_pan = (pan + 1.0f) / 2.0f;
            m_sampleIndex = sampleIndex;
            m_size = AmbientPatch.EventsSampleData[m_sampleIndex].Length;
        }

        public void Tick(ref float outL, ref float outR)
        {
            if (!m_bDone)
            {
                //linear interpolation
                float out1 = AmbientPatch.EventsSampleData[m_sampleIndex][(int)m_index];
                float out2 = AmbientPatch.EventsSampleData[m_sampleIndex][((int)m_index) + 1];
                float val = out1 + ((out2 - out1) * (m_index - (int)m_index));

                val *= m_amp;

                float rPan = 1.0f - m_pan;
                float lPan = m_pan;

                float lgain = (m_panScale * lPan * lPan) + ((1.0f - m_panScale) * lPan);
                float rgain = (m_panScale * rPan * rPan) + ((1.0f - m_panScale) * rPan);
                
                outL = val * lgain;
                outR = val * rgain;
                
                m_index = m_index + m_inc;

                // The check runs after the advance, so the next tick's read of index+1 stays at or
                // below size-1.
                if (m_index >= m_size - 1)
                {
                    m_bDone = true;
                    return;
                }
            }
            else
            {
                outL = 0.0f;
                outR = 0.0f;
            }

        }
    }
}
