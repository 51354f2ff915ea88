using System;
using System.Diagnostics;

namespace cylerel
{
    namespace DSP
    {
        /// <summary>
        /// This class contains some correlation tools (auto-correlation, AMDF, ASDF, Pearson and Spearman coefficients).
        /// </summary>
        public class Correlation
        {
            private Correlation() { }

            /// <summary>
            /// Calculates the Auto Correlation Function of a given data.
            /// </summary>
            /// \param data The input data.
            /// \return A float array with the autocorrelation of the input data..
            /// \throw Exception if data is NULL or empty.
            /// \attention This is a slow method, of order O(n^2).
            public static float[] AutoCorrelation(ref float[] data)
            {
                Debug.Assert(data != null);
                Debug.Assert(data.Length != 0);

                // Lag tau adds up the products of all overlapping pairs. The result is not
                // normalised, so acf[0] is the total energy.
                uint dataLength = (uint) data.Length;
                float[] acf = new float[dataLength];

                for (uint tau = 0; tau < dataLength; tau++)
                {
                    float curr_acf = 0;
                    // As tau grows, fewer pairs overlap, so the sums at large lags come from fewer
                    // terms.
                    for (uint j = 0; j < dataLength - tau; j++)
                    {
                        curr_acf += data[j] * data[j + tau];
                    }
                    acf[tau] = curr_acf;
                }

                return acf;
            }

            /// <summary>
            /// Calculates the Auto Correlation Function of a given data using Fourier Transform.
            /// </summary>
            /// \param data The input data.
            /// \return A float array with the autocorrelation of the input data..
            /// \throw Exception if data is NULL or empty.
            /// \attention The length of the input data must be a power of 2!
            public static float[] ACF(ref float[] data)
            {
                // See code in Appendix B of Kammler
                /*
                 1. Calculate the DFT of the input.
                 2. Calculate the squared magnitude of that result.
                 3. Caclulate the IDFT.
                 */

                int N = data.Length;

                // The FFT buffers are twice the input length. The zero padding to 2N stops the
                // circular correlation from wrapping around and keeps the result equal to the
                // linear autocorrelation.
                Complex[]
                    Yr = new Complex[2 * N],
                    Zr = new Complex[2 * N];

                for (int n = 0; n < N; n++)
                {
                    Yr[n].Re = data[n];
                    Yr[n].Im = 0;
                }

                for (int s = N; s < 2 * N; s++)
                {
                    Yr[s].Re = 0; 
                    Yr[s].Im = 0;
                }

                Fourier.FFT(Yr, 2 * N, TransformDirection.Forward);

                // Zr and Yr are the same array. Squaring in place therefore overwrites the
                // spectrum that Zr refers to, and after the inverse FFT, Zr holds the time-domain
                // result.
                Zr = Yr;

                for (int i = 0; i < 2 * N; i++)
                {
                    // The power spectrum is real, so Im is cleared before the inverse transform.
                    Yr[i].Re = Zr[i].Re * Zr[i].Re + Zr[i].Im * Zr[i].Im; // Squared magnitude
                    Yr[i].Im = 0;
                }

                Fourier.FFT(Yr, 2 * N, TransformDirection.Backwards);

                float[] ACF = new float[N];
                for (int k = 0; k < N; k++)
                {
                    // Dividing by 2N scales the inverse transform. Multiplying by N/(N-k) makes up
                    // for the shorter overlap at lag k. For example, with N=4 and k=2, the factor
                    // is 2.
                    ACF[k] = (Zr[k].Re / (2 * N)) * ((float) N / (N - k)); // Normalize and remove the negative offset
                }

                return ACF;
            }

            /// <summary>
            /// Calculates the Average Magnitude Difference (AMDF) of a given set of data.
            /// </summary>
            /// \param data The input data.
            /// \return A float array with the amdf of the input data..
            /// \throw Exception if data is NULL or empty.
            /// \attention This is a slow method, of order O(n^2).
            public static float[] AMDF(ref float[] data)
            {
                Debug.Assert(data != null);
                Debug.Assert(data.Length != 0);

                uint dataLength = (uint) data.Length;
                float[] amdfArray = new float[dataLength];

                for (uint t = 0; t < dataLength; t++)
                {
                    float curr_amdf = 0;
                    for (uint n = 0; n < dataLength - t; n++)
                    {
                        curr_amdf += Math.Abs(data[n] - data[n + t]);
                    }
                    // Dividing by the overlap count (dataLength - t) makes every lag an average,
                    // so short overlaps at large lags are not penalised. At lag 0 the result is
                    // always 0.
                    amdfArray[t] = curr_amdf / (dataLength - t);
                }

                return amdfArray;
            }

            /// <summary>
            /// Calculates The Average Squared Difference Function.
            /// </summary>
            /// \param data The input data.
            /// \return A float array with the asdmf of the input data..
            /// \throw Exception if data is NULL or empty.
            /// \attention This is a slow method, of order O(n^2).
            public static float[] ASDF(ref float[] data)
            {
                Debug.Assert(data != null);
                Debug.Assert(data.Length != 0);

                uint dataLength = (uint) data.Length;
                float[] asdfArray = new float[dataLength];

                for (uint t = 0; t < dataLength; t++)
                {
                    float curr_asdf = 0;
                    for (uint n = 0; n < dataLength - t; n++)
                    {
                        curr_asdf += (float) Math.Pow((data[n] - data[n + t]), 2);
                    }
                    // This is the mean of the squared differences over the overlapping pairs,
                    // which is the squared counterpart of AMDF.
                    asdfArray[t] = curr_asdf / (dataLength - t);
                }

                return asdfArray;
            }

            /// <summary>
            /// Calculates the Weighted Autocorrelation Function.
            /// </summary>
            /// \param data The input data.
            /// \return A float array with the weighted acf of the input data..
            /// \throw Exception if data is NULL or empty.
            /// \attention This is a slow method, of order O(n^2).
            public static float[] WeightedAutocorrelation(ref float[] data)
            {
                Debug.Assert(data != null);
                Debug.Assert(data.Length != 0);

                uint dataLength = (uint)data.Length;
                float[] acf = new float[dataLength];

                for (uint t = 0; t < dataLength; t++)
                {
                    float currWeight = 0, curr_acf = 0;
                    for (uint n = 0; n < dataLength - t; n++)
                    {
                        currWeight += Math.Abs(data[n] - data[n + t]);
                        curr_acf += data[n] * data[n + t];
                    }
                    currWeight /= (dataLength - t);
                    curr_acf /= (dataLength - t);

                    // The mean product is divided by the mean absolute difference plus 1. Adding 1
                    // keeps the divisor at least 1, so there is no division by zero when the
                    // signal matches itself exactly.
                    acf[t] = curr_acf / (currWeight + 1);
                }

                return acf;
            }

            /// <summary>
            /// Calculate the Pearson Coefficent
            /// </summary>
            /// \param x The first parameter 
            /// \param y The second parameter
            /// \retval The Pearson coefficent
            /// \retval 0, If \a x has a length of 1 or less, or if either \a x or \a y has no variance.
            public static float PearsonCoefficient(ref float[] x, ref float[] y)
            {
                Debug.Assert(x != null && y != null);
                Debug.Assert(x.Length != 0 && x.Length == y.Length);

                uint n = (uint) x.Length;

                uint i = 0;
                float result = 0;
                float xbar = 0;
                float ybar = 0;
                float SSxy = 0;
                float SSx = 0;
                float SSy = 0;
                float tempa = 0;
                float tempb = 0;

                //Initialize values
                SSx = 0;
                SSy = 0;

                // With one value or fewer there is no variance, so 0 is returned instead of a
                // coefficient.
                if (n <= 1)
                {
                    result = 0;
                    return result;
                }
                else
                {
                    //Find the average
                    xbar = 0;
                    ybar = 0;
                    for (i = 0; i <= n - 1; i++)
                    {
                        xbar += x[i];
                        ybar += y[i];
                    }
                    xbar /= n;
                    ybar /= n;

                    //Find SSxy, SSx, and SSy
                    SSxy = 0;
                    SSx = 0;
                    SSy = 0;
                    for (i = 0; i <= n - 1; i++)
                    {
                        tempa = x[i] - xbar;
                        tempb = y[i] - ybar;
                        SSx += tempa * tempa;
                        SSy += tempb * tempb;
                        SSxy += tempa * tempb;
                    }

                    // If either side is constant, its sum of squares is 0, so 0 is returned to
                    // avoid dividing by zero.
                    if (SSx == 0 | SSy == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = SSxy / (float) (Math.Sqrt(SSx) * Math.Sqrt(SSy));
                    }

                    return result;
                }
            }

            /// <summary>
            /// Calculates The Spearman Coefficient
            /// </summary>
            /// \param x The first parameter.
            /// \param y The second parameter.
            /// \retval The Spearman coefficent.
            public static float SpearmanCoefficent(ref float[] x, ref float[] y)
            {
                Debug.Assert(x != null && y != null);
                Debug.Assert(x.Length != 0 && x.Length == y.Length);

                float result = 0;

                // Local copies are ranked so that the caller's arrays and variables are left as
                // they are.
                float[] xRanks = (float[]) x.Clone();
                float[] yRanks = (float[]) y.Clone();

                Rank(ref xRanks);
                Rank(ref yRanks);
                // The Spearman coefficient is the Pearson coefficient computed on the ranks.
                result = PearsonCoefficient(ref xRanks, ref yRanks);

                return result;
            }

            /// <summary>
            /// Ranks the values of the given parameter.
            /// </summary>
            /// \param x The parameter to rank.
            private static void Rank(ref float[] x)
            {
                uint n = (uint) x.Length;

                //Declare local values
                uint i = 0, j = 0, k = 0, m = 0, p = 0;
                float t = 0;

                uint Index = 0;

                //Declare local vrs
                float[] wksp;
                uint[] iwksp;

                //If n < 2 then nothing needs to be done
                if (n <= 1)
                {
                    // A single value always gets rank 1.
                    x[0] = 1;
                    return;
                }
                else
                {
                    wksp = new float[n - 1 + 1];
                    iwksp = new uint[n - 1 + 1];
                    for (j = 0; j <= n - 1; j++)
                    {
                        wksp[j] = x[j];
                        iwksp[j] = j;
                    }
                    if (n != 1)
                    {
                        // This is a heap sort that uses 1-based heap positions on 0-based arrays.
                        // iwksp moves with wksp so that every sorted value still knows its
                        // original index.
                        j = 2;
                        do
                        {
                            i = j;
                            while (i != 1)
                            {
                                k = i / 2;
                                if (wksp[k - 1] >= wksp[i - 1])
                                {
                                    i = 1;
                                }
                                else
                                {
                                    t = wksp[k - 1];
                                    wksp[k - 1] = wksp[i - 1];
                                    wksp[i - 1] = t;
                                    Index = iwksp[k - 1];
                                    iwksp[k - 1] = iwksp[i - 1];
                                    iwksp[i - 1] = Index;
                                    i = k;
                                }
                            }
                            j += 1;
                        } while (j <= n);
                        // Each pass moves the current maximum to the end and sifts the new root
                        // down, leaving wksp in ascending order.
                        j = n - 1;
                        do
                        {
                            t = wksp[j];
                            wksp[j] = wksp[0];
                            wksp[0] = t;
                            Index = iwksp[j];
                            iwksp[j] = iwksp[0];
                            iwksp[0] = Index;
                            i = 1;
                            while (i != 0)
                            {
                                k = 2 * i;
                                if (k > j)
                                {
                                    i = 0;
                                }
                                else
                                {
                                    if (k < (j))
                                    {
                                        if (wksp[k] > wksp[k - 1])
                                        {
                                            k += 1;
                                        }
                                    }
                                    if (wksp[i - 1] >= wksp[k - 1])
                                    {
                                        i = 0;
                                    }
                                    else
                                    {
                                        t = wksp[k - 1];
                                        wksp[k - 1] = wksp[i - 1];
                                        wksp[i - 1] = t;
                                        Index = iwksp[k - 1];
                                        iwksp[k - 1] = iwksp[i - 1];
                                        iwksp[i - 1] = Index;
                                        i = k;
                                    }
                                }
                            }
                            j -= 1;
                        } while (j >= 1);
                    }
                    j = 0;
                    while (j <= n - 1)
                    {
                        // k moves past a run of equal values. Everything from j to k-1 is a tie.
                        k = j + 1;
                        while (k <= n - 1)
                        {
                            if (wksp[k] != wksp[j])
                            {
                                break;
                            }
                            k += 1;
                        }
                        for (i = j; i <= k - 1; i++)
                        {
                            // Tied values share the average of their 1-based ranks. For example,
                            // three equal values at sorted positions 2, 3 and 4 all get 1 +
                            // (2+5-1)/2 = 4... for j=2 and k=5, the rank is 4.
                            wksp[i] = 1 + (j + k - 1) / 2.0f;
                        }
                        j = k;
                    }
                    for (j = 0; j <= n - 1; j++)
                    {
                        // Ranks are written back to the original positions, so x keeps its order.
                        x[iwksp[j]] = wksp[j];
                    }
                }
            }

        }

        
    }
}
