/*
 * Holds one mode's frequency, damping and amplitude, plus an optional Envelope, and orders modes
 * by descending amplitude.
 */
using System;


namespace cylerel {
    /// <summary>
    /// Modal Parameter Class.
    /// </summary>
    public class Mode : IComparable {
        float m_amplitude,
            m_frequency,
            m_damping;
        Envelope m_envelope;

        public float Amplitude {
            get { return m_amplitude; }
            set { m_amplitude = value; }
        }
        public float Frequency {
            get { return m_frequency; }
            set { m_frequency = value; }
        }
        public float Damping {
            get { return m_damping; }
            set { m_damping = value; }
        }
        public Envelope Envelope {
          get { return m_envelope; }
          set { m_envelope = value; }
        }

      public Mode( float frequency, float damping, float amplitude ) {
            m_frequency = frequency;
            m_damping   = damping;
            m_amplitude = amplitude;
            // No envelope is attached at construction; callers assign one through the Envelope
            // property.
            m_envelope  = null;
        }
        public String ToString() {
          return String.Format("Frequency = {0} - Damping = {1} - Amplitude = {2}", m_frequency, m_damping, m_amplitude );
        }

        public int CompareTo(object obj) {
            // Subtracts this amplitude from the other's, so larger amplitudes sort first: this 0.8
            // against other 0.2 gives Sign(-0.6) = -1.
            return Math.Sign( ((Mode)obj).m_amplitude - m_amplitude);
        }
    }
}
