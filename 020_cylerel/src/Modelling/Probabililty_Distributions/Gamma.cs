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
		public float GenerateNext(float x, DistributionParameters parameters)
		{
			// A null or non-gamma parameter object makes the cast null, which fails on the next
			// line.
			GammaParameters gammaParams = parameters as GammaParameters;
			float r = gammaParams.R;
			float alpha = gammaParams.Alpha;

			// Gamma(r) = (r-1)(r-2)...(r-n) * Gamma(r-n), so each step down multiplies by alpha*x/k
			// instead of forming the float Gamma(r), which overflows for r above about 35. A
			// fractional part f of r (as in 2.7 or 0.5) leaves (alpha*x)^(f-1)/Gamma(f) to apply.
			double d = (r > 0) ? alpha * Math.Exp(-alpha * x) : 0.0;
			for (float k = r - 1; k > 0; k--)
			{
				d *= alpha * x / k;
			}
			float f = r - (int)r;
			if (f > 0)
				d *= Math.Pow(alpha * x, f - 1) / ProbabilityHelperFunctions.Gamma(f);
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
		/// Sums one exponential draw of rate alpha for each whole unit of r, plus a Gamma draw for
		/// the fractional part of r, which gives a gamma value with shape r and mean r/alpha.
		/// </summary>
		public float GenerateNextRandom(DistributionParameters parameters)
		{
			GammaParameters gammaParams = parameters as GammaParameters;
			float r = gammaParams.R;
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

			for (int i = 0; i < (int)r; i++)
				sum += -Math.Log(rand.NextDouble()) * 1 / alpha;

			// Johnk's method for the fractional part f: with u = U^(1/f) and v = V^(1/(1-f)) kept
			// when u + v <= 1, an exponential draw times u/(u+v) is Gamma(f) distributed.
			float f = r - (int)r;
			if (f > 0)
			{
				double u, v;
				do
				{
					u = Math.Pow(rand.NextDouble(), 1 / f);
					v = Math.Pow(rand.NextDouble(), 1 / (1 - f));
				} while (u + v > 1);
				sum += -Math.Log(rand.NextDouble()) * u / (u + v) / alpha;
			}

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
