using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
    /// <summary>
    /// Basic sample statistics plus Gamma and Beta approximations, all in single precision. The
    /// statistics methods take the array by ref but only read it.
    /// </summary>
    public static class ProbabilityHelperFunctions
    {
        /// <summary>
        /// Find mean of random variable in data points.
        /// </summary>
        /// <param name="data">Random variable.</param>
        /// <returns>Return the value mean of random variable in its datapoints.</returns>
        public static float Mean(ref float[] data)
        {
            int size = data.Length;

            float mean = 0.0f;

            for (int i = 0; i < size; i++)
            {
                mean += data[i];
            }

            // An empty array gives 0/0, so the result is NaN rather than an exception.
            return (mean / size);
        }

        /// <summary>
        /// Find sample variance of random variable.
        /// </summary>
        /// <param name="data">Random variable.</param>
        /// <returns>Return the value of variance.</returns>
        public static float Variance(ref float[] data)
        {
            int size = data.Length;

            float variance = 0.0f;
            float mean = Mean(ref data);

            for (int i = 0; i < size; i++)
            {
                variance += (data[i] - mean) * (data[i] - mean);
            }

            // Divides by n - 1 (Bessel's correction), so this is the sample variance. A single
            // element gives 0/0 = NaN, e.g. {3,5,7} has mean 5 and gives (4+0+4)/2 = 4.
            return (variance / (size - 1));
        }

        /// <summary>
        /// Find standard deviation of random variable.
        /// </summary>
        /// <param name="data">Random variable.</param>
        /// <returns>Returns the value of standard deviation.</returns>
        public static float StandardDeviation(ref float[] data)
        {
            return (float)Math.Sqrt(ProbabilityHelperFunctions.Variance(ref data));
        }


        /// <summary>
        /// Gamma function approximation using Lanczos approximation
        /// </summary>
        public static float Gamma(float x)
        {
            // Lanczos coefficients for g = 7 with nine terms. The 7.5 below is g + 0.5 and must
            // change together with this table.
            float[] g = { 1.0f, 676.5203681218851f, -1259.1392167224028f, 
                    771.32342877765313f, -176.61502916214059f, 
                    12.507343278686905f, -0.13857109526572012f, 
                    9.9843695780195716e-6f, 1.5056327351493116e-7f };

            // Below 0.5 the reflection formula Gamma(x)Gamma(1-x) = pi/sin(pi x) is used, because
            // the series is accurate only for larger arguments. At non-positive integers sin is
            // zero or nearly so, and the result blows up.
            if (x < 0.5)
            {
                return (float)(Math.PI / (Math.Sin(Math.PI * x) * ProbabilityHelperFunctions.Gamma(1 - x)));
            }

            // The series computes Gamma(x+1), so x is shifted down first. For example, Gamma(5)
            // evaluates the series at 4 and returns about 24.
            x--;
            float a = g[0];
            for (int i = 1; i < 9; i++)
            {
                a += g[i] / (x + (float)i);
            }

            float t = x + 7.5f;

            return (float)(Math.Sqrt(2 * Math.PI) * Math.Pow(t, (x + 0.5)) * Math.Exp(-t) * a);
        }

        /// <summary>
        /// Beta function approximation using Gamma function approximation.
        /// </summary>
        public static float Beta(float x, float y)
        {
            // Uses B(x,y) = Gamma(x)Gamma(y)/Gamma(x+y). Gamma overflows float beyond about 35, so
            // large arguments give infinity or NaN even when the ratio itself is small.
            return (float)ProbabilityHelperFunctions.Gamma(x) * ProbabilityHelperFunctions.Gamma(y) / ProbabilityHelperFunctions.Gamma(x + y);
        }
    }
}
