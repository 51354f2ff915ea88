/*
 * Wraps one of two filters behind a single interface, chosen at construction. The 24 dB lowpass
 * uses a MoogFilter, and every other type uses a Biquad set to the matching response. The Q and Fc
 * setters forward to whichever filter exists, Process runs it, and the other filter field stays
 * null.
 */
using System;

namespace zenroVik.Modules
{
    public class MultiModeFilter
    {
        public enum Type : int
        {
            Lowpass12dB = 0,
            Lowpass24dB,
            Highpass,
            Bandpass,
            /// <summary>
            /// The alias names share the values of Lowpass12dB and Lowpass24dB, so they select the
            /// same filters.
            /// </summary>
            Lpf_2pole_12db = Lowpass12dB,
            LOWPASS_24dB = Lowpass24dB,
        }

        /// <summary>
        /// Type of the filter.
        /// </summary>
        public Type MultiModeType
        {    
            get
            {
                return m_type;
            }
        }

        /// <summary>
        /// Quality factor.
        /// </summary>
        public double Q
        {
            set
            {
                m_Q = value;
                if (m_type == Type.Lowpass24dB)
                {
                    // For the Moog filter, Q is used as resonance, which is multiplied by 4 in the
                    // feedback, so its useful range differs from a biquad Q.
                    m_moogLadder.Resonance = (float)m_Q;
                }
                else
                {
                    m_biquad.Q = m_Q;
                }
            }
            get
            {
                return m_Q;
            }
        }
        /// <summary>
        /// Corner frequency.
        /// </summary>
        public double Fc
        {
            set
            {
                m_Fc = value;
                if (m_type == Type.Lowpass24dB)
                {
                    // Both inner filters take Fc as a fraction of the sample rate, not in Hz.
                    m_moogLadder.Cutoff = (float)m_Fc;
                }
                else
                {
                    m_biquad.Fc = m_Fc;
                }
            }
            get
            {
                return m_Fc;
            }
        }

        public MultiModeFilter(Type type)
        {
            m_type = type;
            if (type == Type.Lowpass24dB)
            {
                m_moogLadder = new MoogFilter();
            }
            else
            {               
                // A new Biquad starts as a lowpass, so for Lowpass12dB the type setter below finds
                // no change and does not recompute.
                m_biquad = new Biquad();

                if( type == Type.Lowpass12dB)
                {
                    m_biquad.BiquadType = Biquad.Type.Lowpass;
                }

                if( type == Type.Highpass)
                {
                    m_biquad.BiquadType = Biquad.Type.Highpass;
                }

                if (type == Type.Bandpass)
                {
                    m_biquad.BiquadType = Biquad.Type.Bandpass;
                }

            }
        }

        public float Process(float input)
        {
            if (m_type == Type.Lowpass24dB)
            {
                return m_moogLadder.Tick(input);
            }
            else
            {
                return m_biquad.Process(input);
            }
        }

        #region Private, inner

        private Biquad m_biquad;
        private MoogFilter m_moogLadder;

        private Type m_type;
        /// <summary>
        /// 1.0 is only what the getter reports. Neither inner filter receives a corner frequency
        /// until Fc is set, so the Moog filter starts at cutoff 0 and the Biquad at 0.5.
        /// </summary>
        private double m_Fc = 1.0;
        private double m_Q;
        #endregion
    }
}
