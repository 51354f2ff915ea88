/*
 * Implements a one-pole lowpass, y = c*x + (1 - c)*y. The coefficient c is derived from the cutoff
 * in Hz and the current Settings.SampleRate each time the frequency is set.
 */
using System;

namespace zenroVik.Modules
{
    public class Lowpass
    {
        public Lowpass(float freq)
        {
            m_last = 0.0f;
            CalculateCoeffs(freq);
        }


        /// <summary>
        /// Set cut-off frequency (in Hz)
        /// </summary>
        /// <param name="freq"></param>
        public void SetFrequency(float freq)
        {
            CalculateCoeffs(freq);
        }

        public float GetCoeff()
        {
            return m_coef;
        }

        private void CalculateCoeffs(float f)
        {
            if (f < 0)
            {
                f = 0;
            }
            m_freq = f;
            // c = 2πf / SampleRate, clamped to [0, 1]; 1000 Hz at 44100 Hz gives about 0.1425.
            // Cutoffs of SampleRate/2π and above give 1, which passes the input straight through,
            // and a cutoff of 0 freezes the output at its last value.
            m_coef = f * 2.0f * (float)Math.PI / Settings.SampleRate;
            if (m_coef > 1.0)
                m_coef = 1.0f;
            else if (m_coef < 0.0)
                m_coef = 0.0f;
        }

        public void ClearHistory()
        {
            m_last = 0.0f;
        }

        private bool BigOrSmall(float f)
        {
            float mag = (float)System.Math.Abs(f);
            return (mag < 1e-19 || mag > 1e19);
        }

        public float Tick(float input)
        {
            m_last = m_coef * input + (1f - m_coef) * m_last;
            // Values that are too small or too large are flushed to zero so that denormals do not
            // persist in the state.
            if (BigOrSmall(m_last))
                m_last = 0;
            return m_last;
        }

        #region Private, Inner

        private float m_freq;
        private float m_last;
        private float m_coef;

        #endregion
    }
}
