/*
 * Runs a direct-form recursive filter one sample at a time: y[n] = sum b[k]·x[n-k] - sum over k ≥
 * 1 of a[k]·y[n-k], where each x is the input times Gain. Past inputs and outputs live in arrays
 * sized to the coefficient arrays. Setting BCoeffs or ACoeffs reallocates the matching history.
 * ACoeffs also divides both sets by a[0], so BCoeffs must be assigned first. The impulse,
 * magnitude and phase responses all run a unit impulse through Process.
 */
using System.Diagnostics;

namespace cylerel.DSP
{
	public class Filter
	{
		private float m_gain;
		private double[] m_acoeffs;
		private double[] m_bcoeffs;
		private double[] m_inputs;
		private double[] m_outputs;
		public float Gain
		{
			get
			{
				return this.m_gain;
			}
			set
			{
				this.m_gain = value;
			}
		}
		public double[] ACoeffs
		{
			get
			{
				return this.m_acoeffs;
			}
			set
			{
				this.m_acoeffs = value;
				// The division changes the current BCoeffs array in place, and ACoeffs[0] keeps
				// its given value; Process never reads it. Example: a = [2, 1] with b = [1]
				// becomes a = [2, 0.5] and b = [0.5].
				this.m_outputs = new double[this.m_acoeffs.Length];
				if (this.m_acoeffs[0] != 1.0)
				{
					for (int i = 0; i < this.m_bcoeffs.Length; i++)
					{
						this.m_bcoeffs[i] /= this.m_acoeffs[0];
					}
					for (int i = 1; i < this.m_acoeffs.Length; i++)
					{
						this.m_acoeffs[i] /= this.m_acoeffs[0];
					}
				}
			}
		}
		public double[] BCoeffs
		{
			get
			{
				return this.m_bcoeffs;
			}
			set
			{
				this.m_bcoeffs = value;
				this.m_inputs = new double[this.m_bcoeffs.Length];
			}
		}
		/// <summary>
		/// Defaults to a pass-through: one feedforward tap of 1 and no feedback.
		/// </summary>
		public Filter()
		{
			this.m_gain = 1f;
			this.m_acoeffs = new double[1];
			this.m_bcoeffs = new double[1];
			this.m_acoeffs[0] = 1.0;
			this.m_bcoeffs[0] = 1.0;
			this.m_inputs = new double[1];
			this.m_outputs = new double[1];
			this.m_inputs[0] = 0.0;
			this.m_outputs[0] = 0.0;
		}
		/// <summary>
		/// Process advances the stored history, so a filter that has already run needs ClearHistory
		/// first for a clean impulse response.
		/// </summary>
		public float[] GetImpulseResponse(int length)
		{
			float[] impulse = new float[length];
			impulse[0] = 1f;
			return this.Process(impulse);
		}
		public float[] GetPhaseResponse(int length)
		{
			Debug.Assert(MathUtils.IsPowerOf2(length));
			float[] impulseResponse = this.GetImpulseResponse(length);
			Spectrum spectrum = Fourier.MagnitudeSpectrum(impulseResponse);
			return spectrum.Phases;
		}
		public float[] GetFrequencyResponse(int length)
		{
			Debug.Assert(MathUtils.IsPowerOf2(length));
			float[] impulseResponse = this.GetImpulseResponse(length);
			Spectrum spectrum = Fourier.MagnitudeSpectrum(impulseResponse);
			return spectrum.Magnitudes;
		}
		public void ClearHistory()
		{
			for (int i = 0; i < this.m_inputs.Length; i++)
			{
				this.m_inputs[i] = 0.0;
			}
			for (int i = 0; i < this.m_outputs.Length; i++)
			{
				this.m_outputs[i] = 0.0;
			}
		}
		public virtual float[] Process(float[] data)
		{
			float[] result = new float[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				result[i] = this.Process(data[i]);
			}
			return result;
		}
		/// <summary>
		/// Shifts each history array from the tail while summing, so slot k holds the value from k
		/// samples ago. Example: with b = [0.5, 0.5], inputs 1 then 1 give outputs 0.5 then 1.0.
		/// </summary>
		public virtual float Process(float input)
		{
			this.m_outputs[0] = 0.0;
			this.m_inputs[0] = (double)(this.m_gain * input);
			int k = this.m_bcoeffs.Length - 1;
			while (k > 0)
			{
				this.m_outputs[0] += this.m_bcoeffs[k] * this.m_inputs[k];
				this.m_inputs[k] = this.m_inputs[k - 1];
				k--;
			}
			this.m_outputs[0] += this.m_bcoeffs[0] * this.m_inputs[0];
			k = this.m_acoeffs.Length - 1;
			while (k > 0)
			{
				this.m_outputs[0] += -this.m_acoeffs[k] * this.m_outputs[k];
				this.m_outputs[k] = this.m_outputs[k - 1];
				k--;
			}
			return (float)this.m_outputs[0];
		}
	}
}
