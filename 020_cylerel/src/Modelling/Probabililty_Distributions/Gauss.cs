/*
 * Gives a Gaussian distribution: it evaluates the density at a point, draws normally distributed
 * random values and estimates mu and sigma from data. Each method reads mu and sigma from a
 * GaussParameters passed in. GenerateRandom and NextInterval both build on GenerateNextRandom,
 * which draws from one Random held by the instance. GaussParameters holds the two values and
 * stores them as XML attributes or as two binary floats.
 */
using System;
using System.Xml;
using cylerel.Modelling.Probabililty_Distributions;
using cylerel.Files;

namespace cylerel.Modelling.Probabililty_Distributions
{
	//! \brief 
    /*! \ingroup cylerelUtilAPI
    * \class Gauss
    * 
    * Gauss implementation.
    */
	[System.Serializable]
	[ProbabilityDistribution("Gauss")]
	public class Gauss : IContinuousDistribution
	{
		#region Public Interface
		public override string ToString()
		{
			return "Gauss: f(x,mu,s)=1/(s*Sqrt(2*Pi))*Exp(-(x-m)^2/(2*s^2))";
		}

		public DistributionType DistributionType
		{
			get { return DistributionType.Gauss; }
		}

		/// <summary>
		/// Returns the density at x, not a random draw; for mu 0, sigma 1 and x 0, arg1 is about
		/// 0.399 and arg2 is 0, so the result is about 0.399.
		/// </summary>
		public float GenerateNext(float x, DistributionParameters parameters)
		{
			float arg1, arg2;

			GaussParameters parms = parameters as GaussParameters;
			float sigma = parms.Sigma;
			float mu = parms.Mu;

			arg1 = (1.0f/ sigma/ (float)System.Math.Sqrt(2.0f*System.Math.PI) );
			arg2 = (x-mu)*(x-mu)/(2.0f * sigma * sigma);

			return arg1 * (float)System.Math.Exp(-arg2);
			
		}

		public float GenerateNextRandom(DistributionParameters parameters)
		{
			GaussParameters parms = parameters as GaussParameters;
			float mu = parms.Mu;
			float sigma = parms.Sigma;

			double x1=0;
			double x2=0;
			double w=0;
			double result=0;
			// w starts at 0 so the loop runs at least once; it keeps only points inside the unit
			// circle and off its centre, because Log(0) or a w not below 1 would break the polar
			// transform below.
			while ( w >= 1 || w == 0)
			{
				//another number to sum and square
				x1 = 2.0 * rand.NextDouble() - 1.0f;
				x2 = 2.0f * rand.NextDouble() - 1.0f;
				w = x1*x1 + x2 *x2; //sum of squares
			}
	
			// x1 times this factor is a standard normal value; the matching value from x2 is not
			// used.
			w = System.Math.Sqrt((-2.0 * System.Math.Log(w))/w);
	
			// just a random number
			result = x1*w;
	
			// stretch it according to specified deviation
			result *= sigma;
	
			// center it around the mean
			result += mu;

			return (float)result;
		}

		public float[] GenerateRandom(int numPoints, DistributionParameters parameters)
		{
			float[] result = new float[numPoints];

			for (int i=0; i<numPoints; i++)
			{
				result[i] = GenerateNextRandom(parameters);
			}
			return result;
		}

		/// <summary>
		/// Scales a draw by 1/(Mu*frequency); a draw of 2 with Mu 2 and frequency 10 gives 0.1.
		/// </summary>
		public float NextInterval(float frequency, DistributionParameters parameters)
		{
			float result = GenerateNextRandom(parameters);
			GaussParameters parms = parameters as GaussParameters;
			result /= parms.Mu;
			result /= frequency;
			return result;
		}

		public void Estimate( ref float[] data, out DistributionParameters parameters )
		{
			float mu = ProbabilityHelperFunctions.Mean(ref data );
			float sigma = ProbabilityHelperFunctions.StandardDeviation( ref data );
			parameters = new GaussParameters( mu, sigma );
		}
		#endregion
		#region Private Members
		/// <summary>
		/// Successive draws on one instance continue a single random sequence.
		/// </summary>
		private System.Random rand = new System.Random();
		#endregion
	}

	//! \brief 
    /*! \ingroup cylerelUtilAPI
    * \class GaussParameters
    * 
    * Gauss parameters implementation.
    */
	[Serializable]
	[ProbabilityDistributionParameters("GaussParameters")]
	public class GaussParameters : DistributionParameters
	{
		#region Public Interface
		#region Public Constructors
		public GaussParameters(){ }
		public GaussParameters(float mu, float sigma)
		{
			this.m_mu = mu;
			this.m_sigma = sigma;
		}
		#endregion
		#region Public Members
		public float Mu
		{
			get{return m_mu;}
			set{m_mu = value;}
		}
		public float Sigma
		{
			get{return m_sigma;}
			set{m_sigma = value;}
		}
		#endregion

		#region Serialization Functions
		public override void ReadXml(XmlReader reader)
		{
			try
			{
				m_mu = Convert.ToSingle(reader["Mu"]);
				m_sigma = Convert.ToSingle(reader["Sigma"]);
			}
			catch{}
		}
		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("type", GetType().ToString());
			writer.WriteAttributeString("Mu", Mu.ToString());
			writer.WriteAttributeString("Sigma", Sigma.ToString());
		}
		/// <summary>
		/// Writes mu then sigma and pads to a four-byte boundary, so a reader must take them in the
		/// same order.
		/// </summary>
		public override void Write(ref EndianBinaryWriter writer)
		{
			writer.Write(m_mu);
			writer.Write(m_sigma);
			writer.AlignToWord(4);
		}
		#endregion
		#endregion
		#region Private Members
		private float m_mu;
		private float m_sigma;
		#endregion
	}
}
