#define DEBUG

using System;
using System.Diagnostics;


namespace cylerel.DSP {
    /// <summary>
    /// Math helper functions.
    /// </summary>
    public class MathUtils {
        #region Ctor
        /// <summary>
        /// Private constructor, because every member is static.
        /// </summary>
        private MathUtils() { }
        #endregion

        /// <summary>
        /// Determines if x is a power of 2.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static bool IsPowerOf2(int x) {
            // Log2 rounds up, so only exact powers round-trip: 12 gives Log2 4, then 16, so the
            // result is false. x <= 1 gives Pow2(0) = 1, so 1 is true and 0 or negatives are
            // false. Above 2^30, Log2 returns 31 and Pow2(31) returns 0, so the result is false.
            return (x == Pow2(Log2(x)));
        }

        /// <summary>
        /// Returns the next power of 2 >= x.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static uint NextPowerOf2(int x) {
            uint r = 1;

            // Comparing uint with int promotes both to long. x <= 1 returns 1. For example, 5
            // gives 8 and 8 gives 8.
            while (r < x)
                r <<= 1;

            return r;
        }

        /// <summary>
        /// Returns the previous power of 2 &lt;= x.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static uint PreviousPowerOf2(int x) {
            // For example, 8 makes r reach 16 and returns 8, and 12 also returns 8. x < 2 returns
            // 1.
            uint r = 1;

            // Not re-using NextPowerOf2 + 1 so the number below won't
            // be shifted twice if x is already a power of 2

            do {
                r <<= 1;
            } while (r <= x);

            return (r >> 1);
        }

        /// <summary> Padds zeroes to the input data so its length is a power of 2 and greater or equal than the original length.</summary>
        /// <remarks>
        /// <para>See also: <see cref="ZeroPad(ref float[], int)"/></para>
        /// </remarks>
        /// <param name="data">Data to be zero padded.</param>
        /// <returns> Actual number of zeros added.</returns>
        public static int ZeroPad(ref float[] data) {
            // The DEBUG define at the top of this file keeps these Debug.Assert calls in every
            // build configuration.
            Debug.Assert(data != null);

            int currentLength = data.Length;

            // If the length of the data is already a power of 2, no need to add zeroes
            if (MathUtils.IsPowerOf2(currentLength))
                return 0;

            // For example, a length of 1000 pads to 1024 and adds 24 zeros. An empty array is not
            // a power of 2, so it becomes one zero.
            int newLength = (int)NextPowerOf2(currentLength);

            return ZeroPad(ref data, newLength);
        }

        /// <summary>Padds zeroes to the input data so its length matches the specified.</summary>
        /// <remarks>Can also be used to truncate data, see also: <see cref="Truncate"/></remarks>
        /// <param name="data">Data to be zero padded.</param>
        /// <param name="newLength">Expected length of the returned array.</param>
        /// <returns>Actual number of zeros added.</returns>
        public static int ZeroPad(ref float[] data, int newLength) {
            Debug.Assert(data != null);
            Debug.Assert(newLength >= data.Length);

            // When padding happens, data is replaced by a new array. The caller's original array
            // is left unchanged, and other references to it keep the old length.
            if (newLength == data.Length)
                return 0; // No need to pad the data

            int currentLength = data.Length;
            // A new float array starts all zero, so the tail needs no explicit fill.
            var zeroPadded = new float[newLength];

            // Copy data to the zero padded vector
            for (int i = 0; i < currentLength; i++)
                zeroPadded[i] = data[i];

            data = zeroPadded;
            return (newLength - currentLength);
        }

        /// <summary>Truncates the input data so its length matches the desired by removing extra data.</summary>
        /// <param name="data">Data to be truncated.</param>
        /// <param name="newLength">Expected length of the truncated array.</param>
        /// <returns>Actual number of values removed.</returns>
        public static int Truncate(ref float[] data, int newLength) {
            Debug.Assert(data != null);
            // A newLength larger than data.Length gets past the assert and then throws
            // IndexOutOfRangeException in the copy loop.
            Debug.Assert(newLength <= data.Length);

            if (newLength == data.Length)
                return 0; // No need to truncate the data

            int currentLength = data.Length;

            var truncated = new float[newLength];

            for (int i = 0; i < newLength; i++)
                truncated[i] = data[i];

            data = truncated;
            return (currentLength - newLength);
        }

        /// <summary>Clamps a value inside a range.</summary>
        /// <param name="value">Value to be clamped.</param>
        /// <param name="min">Lower bound.</param>
        /// <param name="max">Higher bound.</param>
        /// <returns>A clamped value.</returns>
        public static float Clamp(float value, float min, float max) {
            // When min > max, the result is always max. NaN fails both comparisons and is returned
            // unchanged.
            if (value < min) value = min;
            if (value > max) value = max;
            return value;
        }

        /// <summary>Gets the N maximum values of a signal</summary>
        /// <param name="data">Data.</param>
        /// <param name="N">Number of returned values.</param>
        /// <param name="indices">If not null, will store the indices of the maximum values.</param>
        /// <returns>Returns the N maximum values, in increasing order.</returns>
        public static float[] GetMaxValues(float[] data, int N, int[] indices) {
            // data must hold at least N values, since the first N are inserted unconditionally,
            // and a non-null indices array needs at least N entries. listMax stays ascending, so
            // listMax[0] is the smallest kept value. For example, {3, 1, 4, 1, 5} with N = 2 gives
            // {4, 5} with indices {2, 4}.
            Debug.Assert(data != null);
            Debug.Assert(N > 0);

            // 1. Alloc values
            var listMax = new float[N];

            // 2. Initialize
            int n = 0;
            for (; n < N; ++n)
                listMax[n] = float.MinValue;

            n = 0;
            for (; n < N; ++n)
                AddMax(data[n], n, listMax, indices);

            n = N;
            for (; n < data.Length; ++n) {
                // 3. Check for insertion
                if (data[n] > listMax[0])
                    AddMax(data[n], n, listMax, indices);
            }

            return listMax;
        }

        private static void AddMax(float value, int index, float[] listMax, int[] indices) {
            // Sort the list to make room for the inserted number;
            int i = 0;
            // One insertion step on the ascending list: smaller entries shift down one slot and
            // listMax[0] is dropped. Because the test is strict, a value equal to an entry lands
            // below it.
            while (i < listMax.Length - 1 && value > listMax[i + 1]) {
                listMax[i] = listMax[i + 1];
                if (indices != null)
                    indices[i] = indices[i + 1];
                ++i;
            }

            // Insert our desired value
            listMax[i] = value;
            if (indices != null)
                indices[i] = index;
        }

        /// <summary>Gets the N minimum values of a signal.</summary>
        /// <param name="data">Data.</param>
        /// <param name="N">Number of returned values.</param>
        /// <param name="indices">If not null, will store the indices of the minimum values.</param>
        /// <returns>Returns the N minimum values, in decreasing order.</returns>
        public static float[] GetMinValues(float[] data, int N, int[] indices) {
            // Mirror of GetMaxValues: listMin stays descending, so listMin[0] is the largest kept
            // value, and the same length rules for data and indices apply.
            Debug.Assert(data != null);
            Debug.Assert(N > 0);

            // 1. Alloc values
            var listMin = new float[N];

            int n;
            // 2. Initialize
            for (n = 0; n < N; ++n) {
                listMin[n] = float.MaxValue;
            }

            for (n = 0; n < N; ++n) {
                AddMin(data[n], n, listMin, indices);
            }

            for (n = N; n < data.Length; ++n) {
                // 3. Check for insertion
                if (data[n] < listMin[0])
                    AddMin(data[n], n, listMin, indices);
            }

            return listMin;
        }

        private static void AddMin(float value, int index, float[] listMin, int[] indices) {
            // Sort the list to make room for the insertion;
            int i = 0;
            // Larger entries shift down and listMin[0] is dropped. Because the test is strict, a
            // value equal to an entry lands below it.
            while (i < listMin.Length - 1 && value < listMin[i + 1]) {
                listMin[i] = listMin[i + 1];
                if (indices != null)
                    indices[i] = indices[i + 1];
                ++i;
            }

            // Insert our desired value
            listMin[i] = value;
            if (indices != null)
                indices[i] = index;
        }

        /// <summary>Squares a value.</summary>
        /// <param name="x">Value to be squared.</param>
        /// <returns>Input<sup>2</sup></returns>
        public static float Sqr(float x) {
            return x * x;
        }

        /// <summary>Modified Bessel function of order 0.</summary>
        /// <param name="x">Value.</param>
        /// <returns>The modified Bessel function calculated at x.</returns>
        public static float I0(float x) {
            // Sums ((x/2)^k / k!)^2 and stops once a term is 1e-6 or less. For example, I0(0) = 1
            // and I0(2) = 1 + 1 + 0.25 + 0.0278 + ... ≈ 2.2796.
            float epsilon = 0.000001f;

            var denom = 1.0f;
            var num = 0.5f * x;

            var xi = num;
            var z = xi * xi;
            var x2i = 1.0f + z;

            int i = 2;
            while (z > epsilon) {
                xi *= num; denom *= i;
                z = Sqr(xi / denom);
                x2i += z; ++i;
            }

            return x2i;
        }

        /// <summary>Power of 2 by bit-shifting, where 2^n = 1 &lt;&lt; n.</summary>
        /// <param name="exponent">Exponent of power of 2.</param>
        /// <returns>Result of power.</returns>
        public static int Pow2(int exponent) {
            // C# masks the shift count to 5 bits (1 << 32 == 1), and 1 << 31 is negative.
            // Exponents outside 0..30 therefore return 0 instead.
            if (exponent >= 0 && exponent < 31)
             return 1 << exponent;
            return 0;
        }

        /// <summary>Realizes an efficient exponential approximation by bit-shifting.</summary>
        /// <param name="val">Value to be approximated.</param>
        /// <returns>An double precision approximation of the exponential function.</returns>
        /// <remarks>Exploits the internal IEEE floating point storage structure for fairly accurate results.</remarks>
        public static double Exp(double val)
        {
            // A linear function of val becomes the high 32 bits of the double and the low 32 bits
            // are zero, so the result is piecewise linear in val.
            long tmp = (long)(1512775 * val + 1072632447);
            return System.BitConverter.Int64BitsToDouble(tmp << 32);
        }

        /// <summary>Logarithm base 2 of integers, rounded up, returning 0 for inputs under 2.</summary>
        /// <param name="x">Integer parameter to be transformed into base 2 logarithm.</param>
        /// <returns>An integer approximation of the base 2 logarithm of the input.</returns>
        public static int Log2(int x)
        {
            // Returns the ceiling of log2 x for x >= 2, and 0 for x <= 1, including negatives. For
            // example, 1000 and 1024 give 10 and 1025 gives 11. Anything above 2^30 gives 31.
            if (x <= 65536)              // 1 << 16
                if (x <= 256)           // 1 << 8
                    if (x <= 16)        // 1 << 4
                        if (x <= 4)       // 1 << 2
                            if (x <= 2)      // 1 << 1 
                                return x <= 1 ? 0 : 1;
                            else
                                return 2;
                        else
                            return x <= 8 ? 3 : 4;
                    else if (x <= 64)   // 1 << 6
                        return x <= 32 ? 5 : 6;
                    else
                        return x <= 128 ? 7 : 8;
                else if (x <= 4096)     // 1 << 12
                    if (x <= 1024)      // 1 << 10
                        return x <= 512 ? 9 : 10;
                    else
                        return x <= 2048 ? 11 : 12;
                else if (x <= 16384)    // 1 << 14
                    return x <= 8192 ? 13 : 14;
                else
                    return x <= 32768 ? 15 : 16;
            // 1 << 16
            else if (x <= 16777216) // 1 << 24
                if (x <= 1048576)   // 1 << 20
                    if (x <= 262144)    // 1 << 18
                        return x <= 131072 ? 17 : 18;
                    else
                        return x <= 524288 ? 19 : 20;
                else if (x <= 4194304)  // 1 << 22
                    return x <= 2097152 ? 21 : 22;
                else
                    return x <= 8388608 ? 23 : 24;
            // 1 << 24
            else if (x <= 268435456) // 1 << 28
                if (x <= 67108864)   // 1 << 26
                    return x <= 33554432 ? 25 : 26;
                else
                    return x <= 134217728 ? 27 : 28;
            else
                if (x <= 1073741824) // 1 << 30
                    return x <= 536870912 ? 29 : 30;
            // 1 << 31
            return 31;
        }

        public static double TwoPi = 2.0 * Math.PI;
    }
}
