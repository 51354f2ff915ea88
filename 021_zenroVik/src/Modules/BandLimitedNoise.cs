/*
 * Produces band-limited noise by sending Noise samples through a Biquad lowpass at the upper edge
 * and then a Biquad highpass at the lower edge. Init builds both filters once from the two edge
 * frequencies, which default to 400 and 500 Hz.
 */
using System;
using System.Linq;

namespace zenroVik.Modules
{
    public class BandLimitedNoise
    {
        private Noise m_noise;
        private Biquad m_lowpass;
        private Biquad m_highpass;

        private float m_lowFrequency = 400;
        private float m_highFrequency = 500;

        public BandLimitedNoise()
        {
            Init();
        }

        public BandLimitedNoise( float lowFrequency, float highFrequency)
        {
            m_lowFrequency = lowFrequency;
            m_highFrequency = highFrequency;

            Init();
        }

        private void Init()
        {
             m_noise = new Noise();

             // Each edge is capped at 22040 Hz and divided by the sample rate because Biquad takes
             // its corner as a fraction of the sample rate; 500 Hz at 44100 Hz becomes about
             // 0.01134. The last argument, peak gain, is not used by the lowpass or highpass
             // formulas.
             m_lowpass = new Biquad(Biquad.Type.Lowpass,
                 Math.Min(m_highFrequency, 22040f) / Settings.SampleRate,
                 1, 1);

             m_highpass = new Biquad(Biquad.Type.Highpass,
                 Math.Min(m_lowFrequency, 22040f) / Settings.SampleRate,
                  1, 1);
        }

        public float Tick()
        {
            //This is a simplest version of a bandpass filter. Just cascade a lowpass and a highpass filter satisfying Fc_lowpass > Fc_highpass

            return m_highpass.Process( m_lowpass.Process( m_noise.Tick() ) );
        }

    }
}
