/*
 * Filters one noise source into a wind sound. The noise is lowpassed into a slowly moving control
 * signal, which moves the centre frequency of a bandpass that filters the same noise sample. Speed
 * raises the frequency, variation deepens the movement, and whistling raises the resonance.
 */
using zenroVik.Modules;

namespace jallaTec.Magic
{
    class WindDeflector
    {
        Noise m_noise;
        Lowpass m_lowpass;
        Bandpass m_bandpass;

        float m_baseFreq;
        float m_baseQ;

        float m_gustinessOffset;
        
        public WindDeflector(float gustinessOffset, float freq, float Q)
        {
            m_gustinessOffset = gustinessOffset;
            m_baseFreq = freq;
            m_baseQ = Q;

            m_noise = new Noise();

            m_lowpass = new Lowpass(0.1f);
            m_bandpass = new Bandpass(600,Q);
        }

        public float Tick(float speed, float gustiness, float variation, float whistling)
        {
            float noise = m_noise.Tick();

            m_lowpass.SetFrequency(gustiness + m_gustinessOffset);

            float r = m_lowpass.Tick(noise);
            // The control signal is scaled by variation, then clamped to 0..1000 before it is
            // added to the base frequency.
            r *= (1000 + 120000*variation);

            if (r < 0)
                r = 0;
            if (r > 1000)
                r = 1000;

            // At speed 100 this adds 1500 on top of the base frequency. At whistling 1 the
            // resonance is four times the base Q.
            r += (m_baseFreq + (speed / 100) * 1500);
            m_bandpass.SetFrequency(r);
            m_bandpass.SetResonance(m_baseQ + (m_baseQ*3) * whistling );

            r = m_bandpass.Tick(noise);

            return r;
        }
    }
}
