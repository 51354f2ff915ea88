/*
 * Implements a one-pole highpass: a leaky integrator whose coefficient comes from the cutoff, with
 * the previous integrator value subtracted to form the output. The sample rate is read once, at
 * construction.
 */
using System;

namespace zenroVik.Modules
{
    public class Highpass
    {
        public Highpass( float f )
        {
            m_sr = Settings.SampleRate;
            m_last = 0.0f;
            SetFrequency( f );
        }

        /// <summary>
        /// Set cut-off frequency (in Hz)
        /// </summary>
        /// <param name="f"></param>
        public void SetFrequency( float f )
        {
            if( f < 0 )
            {
                f = 0;
            }
            // The coefficient is 1 - 2πf/sr, clamped to [0, 1]; 100 Hz at 44100 Hz gives about
            // 0.9858, and a cutoff of 0 gives 1.
            m_coef = 1.0f - (f * 2.0f * (float)Math.PI ) / m_sr;
            if( m_coef < 0.0f )
            {
                m_coef = 0.0f;
            }
            else if( m_coef > 1.0f )
            {
                m_coef = 1.0f;
            }
        }

        private bool BigOrSmall(float f)
        {
            float mag = (float)Math.Abs(f);
            // Flags magnitudes below 1e-19, which include denormals, or above 1e19, so the state
            // can be reset to zero.
            return (mag < 1e-19 || mag > 1e19);
        }

        public float Tick(float input)
        {
            float output;
            // At coefficient 1, the input passes unchanged and the history is cleared.
            if (m_coef < 1.0)
            {
                float tmp = input + m_coef * m_last;
                output = tmp - m_last;
                m_last = tmp;
                if (BigOrSmall(m_last))
                    m_last = 0;
            }
            else
            {
                output = input;
                m_last = 0.0f;
            }

            return output;
        }

        public void ClearHistory()
        {
            m_last = 0.0f;
        }



        #region Private, Inner

        private float m_sr;
        private float m_last;
        private float m_coef;

        #endregion

    }
}
