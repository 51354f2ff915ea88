using System;
using cylerel.DSP;

namespace evriNia.DSP
{
    /// <summary>
    /// Resamples a signal to a new rate by windowed-sinc interpolation.
    /// </summary>
    public class Resampler
    {
        /// <summary>
        /// Replaces the signal's data with the data at newSampleRate and sets its SampleRate.
        /// precision is the number of zero crossings of the sinc kept on each side; when the
        /// rate goes down, the sinc is widened so it also filters out what the new rate can't
        /// hold.
        /// </summary>
        public static void Resample(cylerel.Signal signal, double newSampleRate, long precision)
        {
            float[] input = (float[])signal.Data.Clone();
            double ratio = newSampleRate / signal.SampleRate;
            double cutoff = Math.Min(1.0, ratio);
            double halfWidth = Math.Max(1, precision) / cutoff;

            signal.Length = (uint)Math.Round(input.Length * ratio);
            float[] output = signal.Data;
            for (int n = 0; n < output.Length; n++)
            {
                double t = n / ratio;
                double sum = 0;
                for (long k = (long)Math.Ceiling(t - halfWidth); k <= (long)Math.Floor(t + halfWidth); k++)
                {
                    if (k < 0 || k >= input.Length) continue;
                    double x = t - k;
                    double sinc = x == 0 ? 1 : Math.Sin(Math.PI * cutoff * x) / (Math.PI * cutoff * x);
                    double window = 0.5 + 0.5 * Math.Cos(Math.PI * x / halfWidth);
                    sum += input[k] * cutoff * sinc * window;
                }
                output[n] = (float)sum;
            }
            signal.SampleRate = (float)newSampleRate;
        }
    }
}
