using System;

namespace cylerel.DSP
{
    /// <summary>
    /// Unit conversions: amplitude and decibels, hertz and the mel and ERB-rate scales.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// 20*log10(value), never below -96 dB (the floor of 16-bit audio), also for 0.
        /// </summary>
        public static float LinearToDB(float value)
        {
            if (value <= 0) return -96f;
            return Math.Max(-96f, (float)(20 * Math.Log10(value)));
        }

        public static float DBToLinear(float dB)
        {
            return (float)Math.Pow(10, dB / 20.0);
        }

        public static float HertzToMel(float hertz)
        {
            return (float)(2595 * Math.Log10(1 + hertz / 700.0));
        }

        /// <summary>
        /// The upper edges of n bands spaced equally on the ERB-rate scale from low to high; the
        /// last is high.
        /// </summary>
        public static float[] GetERBFrequencies(float low, float high, uint n)
        {
            double erbLow = 21.4 * Math.Log10(1 + 0.00437 * low);
            double erbHigh = 21.4 * Math.Log10(1 + 0.00437 * high);
            float[] frequencies = new float[n];
            for (uint i = 0; i < n; i++)
            {
                double erb = erbLow + (i + 1) * (erbHigh - erbLow) / n;
                frequencies[i] = (float)((Math.Pow(10, erb / 21.4) - 1) / 0.00437);
            }
            if (n > 0) frequencies[n - 1] = high;
            return frequencies;
        }
    }
}
