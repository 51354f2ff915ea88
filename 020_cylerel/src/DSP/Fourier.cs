using System;

namespace cylerel.DSP
{
    /// <summary>
    /// Radix-2 fast Fourier transforms. Forward uses exp(-i...), Backwards exp(+i...); neither
    /// complex transform is normalised.
    /// </summary>
    public static class Fourier
    {
        /// <summary>
        /// In-place transform of the first n (a power of 2) values of data.
        /// </summary>
        public static void FFT(Complex[] data, int n, TransformDirection direction)
        {
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    Complex t = data[i];
                    data[i] = data[j];
                    data[j] = t;
                }
            }

            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = -(int)direction * 2 * Math.PI / len;
                for (int k = 0; k < len / 2; k++)
                {
                    Complex w = new Complex((float)Math.Cos(angle * k), (float)Math.Sin(angle * k));
                    for (int i = k; i < n; i += len)
                    {
                        Complex u = data[i];
                        Complex v = w * data[i + len / 2];
                        data[i] = u + v;
                        data[i + len / 2] = u - v;
                    }
                }
            }
        }

        /// <summary>
        /// In-place transform of n complex values stored as interleaved re, im pairs.
        /// </summary>
        public static void FFT(float[] data, long n, TransformDirection direction)
        {
            Complex[] c = new Complex[n];
            for (long i = 0; i < n; i++) c[i] = new Complex(data[2 * i], data[2 * i + 1]);
            FFT(c, (int)n, direction);
            for (long i = 0; i < n; i++)
            {
                data[2 * i] = c[i].Re;
                data[2 * i + 1] = c[i].Im;
            }
        }

        /// <summary>
        /// In-place transform of 2n real samples. The spectrum is packed into the same 2n
        /// values: slot 0 holds the DC value, slot 1 the Nyquist value, then the re, im pairs of
        /// bins 1..n-1. Forward divides by 2n; Backwards takes such a packed spectrum back to 2n
        /// samples without scaling.
        /// </summary>
        public static void RealFFT(float[] data, int n, TransformDirection direction)
        {
            int size = 2 * n;
            Complex[] c = new Complex[size];
            if (direction == TransformDirection.Forward)
            {
                for (int i = 0; i < size; i++) c[i].Re = data[i];
                FFT(c, size, direction);
                data[0] = c[0].Re / size;
                data[1] = c[n].Re / size;
                for (int k = 1; k < n; k++)
                {
                    data[2 * k] = c[k].Re / size;
                    data[2 * k + 1] = c[k].Im / size;
                }
            }
            else
            {
                c[0].Re = data[0];
                c[n].Re = data[1];
                for (int k = 1; k < n; k++)
                {
                    c[k] = new Complex(data[2 * k], data[2 * k + 1]);
                    c[size - k] = c[k].GetConjugate();
                }
                FFT(c, size, direction);
                for (int i = 0; i < size; i++) data[i] = c[i].Re;
            }
        }

        /// <summary>
        /// Magnitudes and phases of the N/2+1 bins from 0 Hz to Nyquist of N (a power of 2)
        /// samples, unscaled.
        /// </summary>
        public static Spectrum MagnitudeSpectrum(float[] data)
        {
            int n = data.Length;
            Complex[] c = new Complex[n];
            for (int i = 0; i < n; i++) c[i].Re = data[i];
            FFT(c, n, TransformDirection.Forward);

            float[] magnitudes = new float[n / 2 + 1];
            float[] phases = new float[n / 2 + 1];
            for (int k = 0; k <= n / 2; k++)
            {
                magnitudes[k] = c[k].GetModulus();
                phases[k] = (float)Math.Atan2(c[k].Im, c[k].Re);
            }
            return new Spectrum(magnitudes, phases);
        }
    }
}
