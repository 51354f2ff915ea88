using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
	[Serializable]
	[ProbabilityDistribution("Gamma")]
	public class Gamma : IContinuousDistribution
	{
		public override string ToString()
		{
			return "Gamma: f(x,r,a)=a^r/G(r)*x^(r-1)*Exp(-a*x)";
		}

		public DistributionType DistributionType
		{
			get { return DistributionType.Gamma; }
		}

		/// <summary>
		/// Evaluates the gamma probability density at x
		/// </summary>
		/// <remarks>R is truncated to an integer</remarks>
		public float GenerateNext(float x, DistributionParameters parameters)
		{
			// A null or non-gamma parameter object makes the cast null, which fails on the next
			// line.
			GammaParameters gammaParams = parameters as GammaParameters;
			// R is truncated, so 2.7 is used as 2 and the density is that of an Erlang
			// distribution.
			int r = (int)gammaParams.R;
			float alpha = gammaParams.Alpha;

			// With whole r, Gamma(r) = (r-1)!, so each step multiplies by alpha*x/k instead of
			// forming the float Gamma(r), which overflows for r above about 35.
			double d = (r > 0) ? alpha * Math.Exp(-alpha * x) : 0.0;
			for (int k = 1; k < r; k++)
			{
				d *= alpha * x / k;
			}
			return (float)d;
		}
		
		public float[] GenerateRandom(int numPoints, DistributionParameters parameters)
		{
			float[] points = new float[numPoints];
			for (int i = 0; i < numPoints; i++)
			{
				points[i] = this.GenerateNextRandom(parameters);
			}

			return points;
		}

		/// <summary>
		/// Sums r exponential draws of rate alpha, which gives a gamma value with integer shape r
		/// and mean r/alpha.
		/// </summary>
		public float GenerateNextRandom(DistributionParameters parameters)
		{
			GammaParameters gammaParams = parameters as GammaParameters;
			int r = (int)gammaParams.R;
			float alpha = gammaParams.Alpha;

			if (r <= 0)
			{
				throw new ArgumentOutOfRangeException("r", r, "r must be > zero!");
			}
			if ( alpha <= (float)0 )
			{
				throw new ArgumentOutOfRangeException("alpha", alpha, "alpha must be > zero!");
			}

			double sum = 0;

			for (int i = 0; i < r; i++)
				sum += -Math.Log(rand.NextDouble()) * 1 / alpha;

			return (float)sum;
		}

		/// <summary>
		/// Gets the next interval given a Poisson distributed note density and given the relation of
		/// intervals their probabilties, and specified in parameters, normalized.
		/// </summary>
		/// <param name="frequency">Set up to persume the note density is given in pulse per second [Hz]</param>
		public float NextInterval(float frequency, DistributionParameters parameters)
		{
			float sample = this.GenerateNextRandom(parameters);
			GammaParameters gammaParams = parameters as GammaParameters;

			// scale x using alpha to normalize the x-axis
			sample *= gammaParams.Alpha;

			// scale the x-axis in regard to the r parameter:
			sample /= gammaParams.R;

			//now, determined by whatever frequency is given, scale distribution accordingly:            
			sample /= frequency;
			
			return sample;
		}

		/// <summary>
		/// Estimates the distributions parameters, given a data sample
		/// </summary>
		public void Estimate(ref float[] data, out DistributionParameters parameters)
		{
			float mean = ProbabilityHelperFunctions.Mean(ref data);
			float variance = ProbabilityHelperFunctions.Variance(ref data);

			// Method of moments: mean r/alpha and variance r/alpha^2 give alpha = mean/variance
			// and r = mean^2/variance; mean 4, variance 2 give alpha 2, r 8.
			float alpha = mean / variance;
			float r = mean * mean / variance;
			parameters = new GammaParameters(r, alpha);
		}

		/// <summary>
		/// Each instance seeds its own generator from the clock, so instances created close
		/// together can produce the same sequence.
		/// </summary>
		Random rand = new Random();

	}
}
