using System;

namespace zenroVik.Modules
{
    /// <summary>
    /// Rosenberg glottal pulse: per period, a raised-cosine opening phase, a quarter-cosine
    /// closing phase, then the closed glottis. Opening and closing are fractions of the period;
    /// Tick returns the glottal flow in 0..1.
    /// </summary>
    public class GlottalPulse
    {
        public enum GlottisType
        {
            Female,
            Male
        }

        private float m_phase = 0.0f;
        private float m_increment = 0.0f;
        private float m_opening = 0.06f;
        private float m_closing = 0.1f;

        /// <summary>
        /// Sets the type's typical opening and closing fractions, kept until SetShape.
        /// </summary>
        public void SetType(GlottisType type)
        {
            if (type == GlottisType.Female)
                SetShape(0.06f, 0.1f);
            else
                SetShape(0.08f, 0.16f);
        }

        /// <summary>
        /// Frequency in Hz.
        /// </summary>
        public void SetFrequency(float hz)
        {
            m_increment = hz / Settings.SampleRate;
        }

        public void SetShape(float opening, float closing)
        {
            m_opening = Math.Max(opening, 0.0f);
            m_closing = Math.Max(closing, 0.0f);
        }

        public float Tick()
        {
            float output = 0.0f;
            if (m_phase < m_opening)
                output = 0.5f * (1.0f - (float)Math.Cos(Math.PI * m_phase / m_opening));
            else if (m_phase < m_opening + m_closing)
                output = (float)Math.Cos(Math.PI * (m_phase - m_opening) / (2.0f * m_closing));

            m_phase += m_increment;
            m_phase -= (float)Math.Floor(m_phase);
            return output;
        }
    }
}
