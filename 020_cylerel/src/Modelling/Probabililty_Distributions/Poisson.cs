/*
 * Implements the Poisson distribution: GenerateNext gives the probability of a count x,
 * GenerateNextRandom draws counts by inverse transform sampling, and the other members build
 * arrays or intervals from these two. Each member that needs lambda casts the
 * DistributionParameters argument with as, so any other parameter type gives null and a
 * NullReferenceException on reading Lambda. Estimate produces the PoissonParameters that the other
 * members use.
 */
using System;
using System.Linq;

using cylerel.Files;
namespace cylerel.Modelling.Probabililty_Distributions
{
    [ProbabilityDistribution("Poisson")]
    [Serializable()]
    public class Poisson : IDiscreteDistribution
    {

        //----------------------------------------------------------------

        public override String ToString()
        {
            return "Poisson: f(x,lambda)=lambda^x/x!*Exp(-lambda)";
        }

        //----------------------------------------------------------------

        public DistributionType DistributionType
        {
            get { return DistributionType.Poisson; }
        }

        //----------------------------------------------------------------

        private int numBins;
        public int NumBins
        {
            get { return numBins; }
            set { numBins = value; }
        }

        //----------------------------------------------------------------

        // Statistical Functions.
        //----------------------------------------------------------------

        private Random rand = new Random();

        //----------------------------------------------------------------

        public float[] Generate(int length, DistributionParameters parameters)
        {
            // Entry x holds the probability of exactly x events, for x from 0 to length - 1.
            float[] data = new float[length];
            for (int x = 0; x < length; x++)
            {
                data[x] = GenerateNext(x, parameters);
            }
            return data;
        }

        //----------------------------------------------------------------

        // The function, not the random variable generator (see below).
        public float GenerateNext(int x, DistributionParameters parameters)
        {
            PoissonParameters p = parameters as PoissonParameters;
            float lambda = p.Lambda;

            // Each step adds log(lambda/k), giving log(e^-lambda * lambda^x/x!) without forming x!
            // or e^-lambda, which overflow or underflow for large x or lambda. With lambda 2 and
            // x 3: e^-2 * 8 / 6 ≈ 0.180.
            double d = -lambda;
            for (int k = 1; k <= x; k++)
            {
                d += Math.Log(lambda / (double)k);
            }
            return (float)Math.Exp(d);
        }

        //----------------------------------------------------------------

        public float GenerateNextRandom(DistributionParameters parameters)
        {
            PoissonParameters p = parameters as PoissonParameters;
            float lambda = p.Lambda;

            if (lambda < 0)
            {
                throw new ArgumentOutOfRangeException("lambda", lambda, "lambda must be positive!");
            }

            // Inverse transform sampling of the Poisson distribution.

            int i = 0;
            // g is the running cumulative probability P(X <= i) and em the term P(X = i); the loop
            // returns the smallest i whose cumulative probability exceeds the uniform draw t. With
            // lambda 1 and t 0.5, g starts at 0.368 and grows to 0.736 at i = 1, so 1 is returned.
            // With lambda 0, g is 1 and 0 is always returned.
            double g = Math.Exp(-lambda);
            double em = g;
            double t = rand.NextDouble();
            while (g <= t)
            {
                em = em * lambda / (i + 1.0);
                g = g + em;
                ++i;
            }
            return i;
        }

        //----------------------------------------------------------------

        // Sample [numNumbers] points from the PDF.
        public float[] GenerateRandom(int numPoints, DistributionParameters parameters)
        {
            float[] data = new float[numPoints];
            for (int x = 0; x < numPoints; x++)
            {
                data[x] = GenerateNextRandom(parameters);

            }
            return data;
        }

        //----------------------------------------------------------------

        public float NextInterval(float frequency, DistributionParameters parameters)
        {
            // The draw averages lambda, so dividing by lambda and by frequency gives intervals
            // averaging 1 / frequency; with lambda 4, a draw of 4 and frequency 2 the result is
            // 0.5.
            float x = GenerateNextRandom(parameters);
            PoissonParameters p = parameters as PoissonParameters;
            x /= frequency;
            x /= p.Lambda;
            return x;
        }

        //----------------------------------------------------------------

        public void Estimate(ref float[] data, out DistributionParameters parameters)
        {
            // The sample mean is the maximum-likelihood estimate of lambda.
            float mean = ProbabilityHelperFunctions.Mean(ref data);
            parameters = new PoissonParameters(mean);
        }

        //----------------------------------------------------------------
    }
}
