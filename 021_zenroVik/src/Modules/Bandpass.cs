using System;

namespace zenroVik.Modules
{
    /// <summary>
    /// Bandpass filter in Hz over the Biquad's bandpass, whose corner is a fraction of the sample rate.
    /// </summary>
    public class Bandpass
    {
        private Biquad m_biquad;

        public Bandpass() : this(1000.0f, 0.707f)
        {
        }

        public Bandpass(float hz, float q)
        {
            m_biquad = new Biquad(Biquad.Type.Bandpass, hz / Settings.SampleRate, q, 0);
        }

        public void SetFrequency(float hz)
        {
            m_biquad.Fc = hz / Settings.SampleRate;
        }

        public void SetResonance(float q)
        {
            m_biquad.Q = q;
        }

        public float Tick(float input)
        {
            return m_biquad.Process(input);
        }
    }
}
