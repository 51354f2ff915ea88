/*
 * Synthesizes a one-shot spark: a decaying noise burst plus a short falling sine sweep. The sum
 * passes through four tone-scaled bandpass filters and then one final bandpass. Each Tick advances
 * one sample, and IsFinished becomes true once both the noise and the sweep have run out.
 */
using System;

namespace zenroVik.Modules
{
    public class Spark
    {
        private Bandpass bpFormant1;
        private Bandpass bpFormant2;
        private Bandpass bpFormant3;
        private Bandpass bpFormant4;

        private uint m_index;

        private Noise m_noise = new Noise();

        private uint m_noiseLength = (uint)(0.4f * Settings.SampleRate);
        private uint m_chirpLength = (uint)(0.01f * Settings.SampleRate);

        private bool m_bDone;

        private Bandpass bpFinal = new Bandpass(2500.0f, 0.5f);

        public Spark(float tone, float duration)
        {
            // The first argument of each filter scales with tone: 4600, 7200, 480 and 720 times
            // tone.
            bpFormant1 = new Bandpass(tone * 4600.0f, 5.0f);
            bpFormant2 = new Bandpass(tone * 7200.0f, 5.0f);
            bpFormant3 = new Bandpass(tone * 480.0f, 7.0f);
            bpFormant4 = new Bandpass(tone * 720.0f, 8.0f);

            // The noise length in samples comes from duration in seconds, while the sweep always
            // lasts 0.01 s.
            m_noiseLength = (uint)(duration * Settings.SampleRate);
            m_chirpLength = (uint)(0.01f * Settings.SampleRate);

            m_bDone = false;
        }

        public bool IsFinished()
        {
            return m_bDone;
        }

        public float Tick()
        {
            float noise = 0.0f;
            if (m_index < m_noiseLength)
            {
                float env = 1.0f - ((float)m_index / (float)m_noiseLength);
                // Squaring twice makes the envelope fall as a fourth power: halfway through it is
                // 0.5^4 = 0.0625.
                env *= env;
                env *= env;

                noise = m_noise.Tick() * env;
                noise *= 0.5f;
            }

            float chirp = 0.0f;
            if (m_index < m_chirpLength)
            {
                float env = 1.0f - ((float)m_index / (float)m_chirpLength);
                // The sweep frequency falls linearly from 7020 Hz to 20 Hz over the course of the
                // sweep.
                float freq = 20.0f + (7000.0f * env);
                chirp = env * (float)Math.Sin(2.0f * Math.PI * freq * m_index / Settings.SampleRate);
            }

            float sample = noise + chirp;

            float output = (2.0f * bpFormant1.Tick(sample)) +
                           (2.0f * bpFormant2.Tick(sample)) +
                           (1.2f * bpFormant3.Tick(sample)) +
                           (2.5f * bpFormant4.Tick(sample));

            output = bpFinal.Tick(output);

            m_index++;
            if (m_index >= m_noiseLength && m_index >= m_chirpLength)
            {
                m_bDone = true;
            }

            return output;
        }
    }
}
