using System;

namespace cylerel.DSP
{
    /// <summary>
    /// Static single-pass statistics over float arrays; the private constructor keeps it from being
    /// instantiated.
    /// </summary>
    public class Stats
    {
        #region Constructors

        private Stats()
        {
        }

        #endregion

        /// <summary>
        /// Calculates the normal mean of the data passed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static float Mean(ref float[] data)
        {
            float ret = 0.0f;
            int numPoints = data.Length;

            for (int i = 0; i < numPoints; ++i)
                ret += data[i];

            // An empty array gives 0/0, which is NaN.
            ret /= numPoints;

            return ret;
        }

        /// <summary>
        /// Calculates the variance of the data passed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static float Variance(ref float[] data)
        {
            float ret = 0.0f;
            float mean = Mean(ref data);
            int numPoints = data.Length;

            for (int i = 0; i < numPoints; ++i)
                ret += (float)Math.Pow((data[i] - mean), 2);

            // Sample variance with an n-1 divisor. A single point divides by zero.
            ret /= (numPoints - 1);

            return ret;
        }

        /// <summary>
        /// Calculates the standard deviation of the data passed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static float StandardDeviation(ref float[] data)
        {
            return (float)Math.Sqrt(Variance(ref data));
        }

        /// <summary>
        /// Calculates the average deviation of the data passed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static float AverageDeviation(ref float[] data)
        {
            float ret = 0.0f;
            float mean = Mean(ref data);
            int numPoints = data.Length;

            for (int i = 0; i < numPoints; ++i)
                ret += (float)Math.Abs(data[i] - mean);

            ret /= numPoints;

            return ret;
        }

        /// <summary>
        /// Calculates the skewness of the data passed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static float Skewness(ref float[] data)
        {
            float ret = 0.0f;
            float mean = Mean(ref data);
            float sd = StandardDeviation(ref data);
            int numPoints = data.Length;

            // Skewness and kurtosis divide by the sample standard deviation but average over n.
            // Constant data makes sd zero, which gives NaN.
            for (int i = 0; i < numPoints; ++i)
                ret += (float)Math.Pow(((data[i] - mean) / sd), 3);

            ret /= numPoints;

            return ret;
        }

        /// <summary>
        /// Calculates the kurtosis of the data passed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static float Kurtosis(ref float[] data)
        {
            float ret = 0.0f;
            float mean = Mean(ref data);
            float sd = StandardDeviation(ref data);
            int numPoints = data.Length;

            for (int i = 0; i < numPoints; ++i)
                ret += (float)Math.Pow(((data[i] - mean) / sd), 4);

            // Subtracting 3 gives excess kurtosis, so a normal distribution comes out near 0.
            ret = (ret / numPoints) - 3.0f;

            return ret;
        }

        /// <summary>
        /// Counts the number of zero crossings for the data passed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static int ZeroCrossings(ref float[] data)
        {
            int ret = 0;

            for (int i = 0; i < data.Length - 1; ++i)
            {
                // Math.Sign gives 0 for zero, so a run such as 1, 0, -1 counts as two crossings.
                if (!(Math.Sign(data[i]) == Math.Sign(data[i + 1])))
                    ++ret;
            }

            return ret;
        }

        /// <summary>
        /// Counts the number of mean crossings for the data passed.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static int MeanCrossings(ref float[] data)
        {
            int ret = 0;
            float mean = Mean(ref data);

            for (int i = 0; i < data.Length - 1; ++i)
            {
                // Same counting rule as ZeroCrossings, measured against the mean.
                if (!(Math.Sign(data[i] - mean) == Math.Sign(data[i + 1] - mean)))
                    ++ret;
            }

            return ret;
        }
    }
}
