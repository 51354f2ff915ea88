using cylerel.DSP;

namespace evriNia.DSP
{
    /// <summary>
    /// Resamples a signal to a new rate; the body is empty, so the signal is left as it is.
    /// </summary>
    public class Resampler
    {
        public static void Resample(cylerel.Signal signal, double newSampleRate, long precision)
        {
        }
    }
}
