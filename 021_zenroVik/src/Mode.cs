/*
 * Holds the parameters of one resonant mode as properties over private fields: frequency, damping,
 * amplitude and an optional MultiSegmentEnvelope. Modes compare by amplitude in reverse order, so
 * sorting a collection of them puts the loudest first.
 */
using System;
using zenroVik.Modules;

namespace zenroVik
{
    // This class is analog to sndkit::SK_Mode
    // Only member param changed is replacing SK_MultiSegmentEnvelope m_pEnvelope to zenroVik::MultiSegmentEnvelope m_envelope
    // but removed all the C related stuff.
    public class Mode : IComparable
    {

        public float Amplitude
        {
            get
            {
                return m_amplitude;
            }
            set
            {
                m_amplitude = value;
            }
        }

        public float Frequency
        {
            get
            {
                return m_frequency;
            }
            set
            {
                m_frequency = value;
            }
        }


        public float Damping
        {
            get
            {
                return m_damping;
            }
            set
            {
                m_damping = value;
            }
        }


        public MultiSegmentEnvelope Envelope
        {
            get
            {
                return m_envelope;
            }
            set
            {
                m_envelope = value;
            }
        }


        public Mode(float frequency, float damping, float amplitude)
        {
            m_frequency = frequency;
            m_damping = damping;
            m_amplitude = amplitude;
            // No envelope exists after construction, so any code that reads Envelope must handle
            // null until one is assigned.
            m_envelope = null;
        }


        public string ToString()
        {
            return "Frequency = " + m_frequency + " - Damping = " + m_damping + " - Amplitude = " + m_amplitude;
        }

        /// <summary>
        /// Subtracts this amplitude from the other one and takes the sign, which gives descending
        /// order. For example, this 0.2 against other 0.5 gives sign(0.3) = 1, so this mode sorts
        /// after the louder one, and equal amplitudes give 0. The argument is cast directly, so a
        /// non-Mode argument throws InvalidCastException and null throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Math.Sign( ((Mode)obj).m_amplitude - m_amplitude );   
        }

        private float m_amplitude;
        private float m_frequency;
        private float m_damping;
        private MultiSegmentEnvelope m_envelope;


    }
}
