using System;
using cylerel;

// Tests started at once on several threads have crashed the test host under Mono.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace cylerel.Tests
{
    /// <summary>
    /// Test signals.
    /// </summary>
    static class Tones
    {
        public static float[] Sine(float frequency, float sampleRate, int length, float amplitude = 1f)
        {
            float[] data = new float[length];
            for (int i = 0; i < length; i++)
                data[i] = amplitude * (float)Math.Sin(2 * Math.PI * frequency * i / sampleRate);
            return data;
        }

        /// <summary>
        /// Frequency of the strongest bin of the spectrum of data (a power of 2 long).
        /// </summary>
        public static float PeakFrequency(float[] data, float sampleRate)
        {
            Spectrum s = new Spectrum(data);
            int peak = 0;
            for (int i = 1; i < s.Magnitudes.Length; i++)
                if (s.Magnitudes[i] > s.Magnitudes[peak]) peak = i;
            return peak * sampleRate / data.Length;
        }
    }
}
