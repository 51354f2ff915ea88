/*
 * Computes linear-prediction coefficients from a frame of samples in two ways. The first Analyze
 * autocorrelates the frame, which also yields a pitch lag, and inverts the Toeplitz
 * autocorrelation matrix to solve for the predictor. It then runs the predictor over the frame to
 * fill a residue and a power figure, using static buffers in m_lpcData that each call reallocates.
 * The second Analyze runs a Levinson-Durbin recursion, and can find the polynomial's roots and
 * move those outside the unit circle before rebuilding the coefficients.
 */
using System;
using System.Diagnostics;

namespace cylerel.DSP
{
	public class LPC
	{
		private struct lpcData
		{
			public float[] corr;
			public float[] Zs;
			public float[,] R;
			public int order;
			public int len;
		}
		private static LPC.lpcData m_lpcData;
		/// <summary>
		/// Degree the cached buffer ad was last sized for; FindRoots reallocates ad only when M
		/// changes.
		/// </summary>
		private static int LM;
		private static Complex[] ad;
		/// <summary>
		/// coefs needs at least order elements and residue at least x.Length. pitch receives a lag
		/// in samples, or 0 when none is accepted. R[i,j] = corr[|i-j|], and the predictor is R
		/// inverse times corr[1..order].
		/// </summary>
		public static void Analyze(float[] x, uint order, ref float[] coefs, ref float power, ref float pitch, ref float[] residue)
		{
			int length = x.Length;
			LPC.m_lpcData.corr = new float[length];
			LPC.m_lpcData.len = length;
			LPC.m_lpcData.R = new float[(int)order, (int)order];
			LPC.m_lpcData.Zs = new float[(int)order];
			LPC.m_lpcData.order = (int)order;
			pitch = LPC.Autocorrelate(x, LPC.m_lpcData.corr);
			int i = 1;
			while ((long)i <= (long)((ulong)order))
			{
				int j = 1;
				while ((long)j <= (long)((ulong)order))
				{
					LPC.m_lpcData.R[i - 1, j - 1] = LPC.m_lpcData.corr[Math.Abs(i - j)];
					j++;
				}
				i++;
			}
			LPC.Invert(ref LPC.m_lpcData.R);
			for (i = 0; i < (int)order; i++)
			{
				coefs[i] = 0f;
				for (int j = 0; j < (int)order; j++)
				{
					coefs[i] += LPC.m_lpcData.R[i, j] * LPC.m_lpcData.corr[1 + j];
				}
			}
			power = LPC.Predict(ref x, ref coefs, (int)order, ref residue);
		}
		/// <summary>
		/// Seeds the delay line with the first order samples, newest first, then predicts each
		/// later sample from the previous order samples. The first order residue entries stay 0.
		/// The return value is sqrt of the summed squared error divided by the predicted count:
		/// errors 3 and 4 give 5/2 = 2.5.
		/// </summary>
		private static float Predict(ref float[] x, ref float[] coefs, int order, ref float[] residue)
		{
			int length = x.Length;
			float energy = 0f;
			for (int i = 0; i < order; i++)
			{
				LPC.m_lpcData.Zs[i] = x[order - i - 1];
			}
			int count = length - order;
			for (int i = 0; i < length; i++)
			{
				residue[i] = 0f;
			}
			for (int i = order; i < count + order; i++)
			{
				float prediction = 0f;
				for (int j = 0; j < order; j++)
				{
					prediction += LPC.m_lpcData.Zs[j] * coefs[j];
				}
				for (int j = order - 1; j > 0; j--)
				{
					LPC.m_lpcData.Zs[j] = LPC.m_lpcData.Zs[j - 1];
				}
				LPC.m_lpcData.Zs[0] = x[i];
				float error = x[i] - prediction;
				energy += error * error;
				residue[i] = error;
			}
			return (float)Math.Sqrt((double)energy) / (float)count;
		}
		private static float Autocorrelate(float[] x, float[] y)
		{
			int length = x.Length;
			for (int i = 0; i < length; i++)
			{
				float sum = 0f;
				for (int j = 0; j < length - i - 1; j++)
				{
					sum += x[j] * x[j + i];
				}
				y[i] = sum;
			}
			float value = y[0];
			// Pitch search starts at 2% of the frame (lag 8 for 400 samples) and walks forward
			// while the autocorrelation keeps falling. It then takes the largest value from there
			// up to half the frame.
			int lag = (int)((double)length * 0.02);
			while (lag < length && y[lag] < value)
			{
				value = y[lag];
				lag++;
			}
			value = 0f;
			for (int i = lag; i < length / 2; i++)
			{
				if (y[i] > value)
				{
					lag = i;
					value = y[i];
				}
			}
			// Each lag i is scaled by (length - i)/length; for 400 samples, lag 100 is multiplied
			// by 0.75.
			float scale = 1f / (float)length;
			int total = length;
			for (int i = 0; i < length; i++)
			{
				y[i] *= (float)(total - i) * scale;
			}
			// The lag becomes 0 in four cases: the walk ran off the frame, the frame has no
			// energy, the scaled peak is under 0.4 of lag 0, or the lag exceeds a quarter of the
			// frame (100 for 400 samples).
			if (lag >= length || y[0] == 0f || y[lag] / y[0] < 0.4)
			{
				lag = 0;
			}
			if (lag > length / 4)
			{
				lag = 0;
			}
			return (float)lag;
		}
		/// <summary>
		/// Runs backward so x[i-1] is still the original sample when x[i] is updated; x[0] is
		/// unchanged.
		/// </summary>
		public static void Preemphasis(float[] x, float alpha)
		{
			for (int i = x.Length - 1; i > 0; i--)
			{
				x[i] -= alpha * x[i - 1];
			}
		}
		/// <summary>
		/// Also runs backward, so each output mixes the original x[i] and x[i-1] rather than a
		/// previous output; x[0] is unchanged.
		/// </summary>
		public static void Deemphasis(float[] x, float alpha)
		{
			for (int i = x.Length - 1; i > 0; i--)
			{
				x[i] = alpha * x[i] + (1f - alpha) * x[i - 1];
			}
		}
		/// <summary>
		/// Gauss-Jordan inversion: every row operation on m is repeated on an identity matrix,
		/// which ends as the inverse and is copied back into m. The return value is always 0.
		/// </summary>
		private static int Invert(ref float[,] m)
		{
			int result = 0;
			int rows = m.GetLength(0);
			int cols = m.GetLength(1);
			float[,] inverse = new float[rows, cols];
			for (uint row = 0u; row < (uint)rows; row += 1u)
			{
				for (uint col = 0u; col < (uint)cols; col += 1u)
				{
					if (row == col)
					{
						inverse[row, col] = 1f;
					}
					else
					{
						inverse[row, col] = 0f;
					}
				}
			}
			for (uint pivot = 0u; pivot < (uint)rows; pivot += 1u)
			{
				// A zero pivot is replaced by adding rows pivot through the last into the pivot
				// row, the pivot row itself included, so it is doubled first.
				if (m[pivot, pivot] == 0f)
				{
					for (uint row = pivot; row < (uint)rows; row += 1u)
					{
						for (uint col = 0u; col < (uint)cols; col += 1u)
						{
							m[pivot, col] += m[row, col];
							inverse[pivot, col] += inverse[row, col];
						}
					}
				}
				// Scales each remaining row so its pivot-column entry is 1, skipping rows with 0
				// there, so subtracting the pivot row below clears that column.
				for (uint row = pivot; row < (uint)rows; row += 1u)
				{
					float divisor = m[row, pivot];
					if (divisor != 0f)
					{
						for (uint col = 0u; col < (uint)cols; col += 1u)
						{
							m[row, col] /= divisor;
							inverse[row, col] /= divisor;
						}
					}
				}
				if ((ulong)pivot != (ulong)((long)rows - 1L))
				{
					for (uint row = pivot + 1u; row < (uint)rows; row += 1u)
					{
						float factor = m[row, pivot];
						if (factor != 0f)
						{
							for (uint col = 0u; col < (uint)cols; col += 1u)
							{
								m[row, col] -= m[pivot, col];
								inverse[row, col] -= inverse[pivot, col];
							}
						}
					}
				}
			}
			// Back-substitution clears the entries above the diagonal.
			for (uint pivot = 1u; pivot < (uint)rows; pivot += 1u)
			{
				for (uint row = 0u; row < pivot; row += 1u)
				{
					float factor = m[row, pivot];
					for (uint col = 0u; col < (uint)cols; col += 1u)
					{
						m[row, col] -= factor * m[pivot, col];
						inverse[row, col] -= factor * inverse[pivot, col];
					}
				}
			}
			for (uint row = 0u; row < (uint)rows; row += 1u)
			{
				for (uint col = 0u; col < (uint)cols; col += 1u)
				{
					m[row, col] = inverse[row, col];
				}
			}
			return result;
		}
		/// <summary>
		/// x holds N samples; b needs M+1 slots and receives 1 followed by M coefficients, with M
		/// at least 1. Returns the final prediction error: it starts at r0*(1 - k0^2) and is
		/// multiplied by (1 - k^2) at each order, since acc = -k*error.
		/// </summary>
		public static float Analyze(float[] x, int N, float[] b, int M, LPC.StabilityCheck checkStability)
		{
			float[] autocorr = new float[M + 2];
			float[] reflection = new float[M + 2];
			for (int i = 0; i <= M + 1; i++)
			{
				autocorr[i] = 0f;
				for (int j = 0; j < N - i; j++)
				{
					autocorr[i] += x[j] * x[i + j];
				}
			}
			b[0] = 1f;
			if (autocorr[0] != 0f)
			{
				b[1] = (reflection[0] = -autocorr[1] / autocorr[0]);
			}
			else
			{
				b[1] = (reflection[0] = 0f);
			}
			for (int i = 2; i <= M; i++)
			{
				b[i] = 0f;
			}
			float error = autocorr[0] + autocorr[1] * reflection[0];
			for (int i = 1; i < M; i++)
			{
				float acc = 0f;
				for (int j = 0; j <= i; j++)
				{
					acc += autocorr[i - j + 1] * b[j];
				}
				if (error != 0f)
				{
					reflection[i] = -acc / error;
				}
				else
				{
					reflection[i] = 0f;
				}
				// Updates b[j] and b[i-j+1] together through temp so each uses the other's old
				// value; when they are the same slot, both expressions give the same result.
				for (int j = 1; j <= (i + 1) / 2; j++)
				{
					float temp = b[j] + reflection[i] * b[i - j + 1];
					b[i - j + 1] += reflection[i] * b[j];
					b[j] = temp;
				}
				b[i + 1] = reflection[i];
				error += reflection[i] * acc;
				if (error < 0f)
				{
					Debug.WriteLine("lpa: singular matrix, a0 = " + error);
				}
			}
			if (checkStability > LPC.StabilityCheck.NoAction)
			{
				LPC.CheckRoots(b, M, checkStability);
			}
			return error;
		}
		/// <summary>
		/// Returns sqrt(a0)/|1 + sum coef[k]·e^(jk·omega)| with omega in radians per sample;
		/// coef[0] is not read because the leading 1 is implied. cos(k·omega) and sin(k·omega) are
		/// advanced by angle addition, and the result is 0 when a0 or the denominator is 0.
		/// </summary>
		public static float GetMagnitudeAtFrequency(float omega, float a0, float[] coef, int M)
		{
			if (a0 == 0f)
			{
				return 0f;
			}
			float cosOmega = (float)Math.Cos((double)omega);
			float sinOmega = (float)Math.Sin((double)omega);
			float real = 1f;
			float imag = 0f;
			float previousCos;
			float cosK = 1f;
			float sinK = 0f;
			for (int i = 1; i <= M; i++)
			{
				cosK = (previousCos = cosK) * cosOmega - sinK * sinOmega;
				sinK = sinK * cosOmega + previousCos * sinOmega;
				real += coef[i] * cosK;
				imag += coef[i] * sinK;
			}
			if (real == 0f && imag == 0f)
			{
				return 0f;
			}
			return (float)Math.Sqrt((double)(a0 / (real * real + imag * imag)));
		}
		/// <summary>
		/// Treats coef as z^M + coef[1]z^(M-1) + ... + coef[M], using coef[0] = 1 from Analyze.
		/// Roots with modulus above 1 are moved, and the roots are multiplied back out. A root at 2
		/// becomes 0.5 when moved inside and 1 when moved onto the circle.
		/// </summary>
		private static void CheckRoots(float[] coef, int M, LPC.StabilityCheck S)
		{
			Complex[] poly = new Complex[M + 1];
			Complex[] roots = new Complex[M + 1];
			for (int i = 0; i <= M; i++)
			{
				poly[M - i].Re = coef[i];
				poly[i].Im = 0f;
			}
			LPC.FindRoots(poly, roots, M);
			Complex one = new Complex(1f, 0f);
			for (int i = 0; i < M; i++)
			{
				float modulus = roots[i].GetModulus();
				if (modulus > 1f)
				{
					if (S == LPC.StabilityCheck.MovePolesInsideUnitCircle)
					{
						roots[i] = one / roots[i].GetConjugate();
					}
					else if (S == LPC.StabilityCheck.MovePolesOntoUnitCircles)
					{
						roots[i].Re = roots[i].Re / modulus;
						roots[i].Im = roots[i].Im / modulus;
					}
				}
			}
			// Rebuilds the monic polynomial one factor (z - root) at a time, top down so poly[j-1]
			// still holds its previous value. Roots 0.5 and 0.25 give coef = [1, -0.75, 0.125];
			// only real parts are written back.
			poly[0] = -roots[0];
			poly[1] = one;
			for (int i = 1; i < M; i++)
			{
				poly[i + 1] = one;
				for (int j = i; j > 0; j--)
				{
					poly[j] = poly[j - 1] - roots[i] * poly[j];
				}
				poly[0] = -roots[i] * poly[0];
			}
			for (int i = 0; i < M; i++)
			{
				coef[M - i] = poly[i].Re;
			}
		}
		/// <summary>
		/// Each root of the current deflated polynomial is found by Laguerre from 0, set to real if
		/// its imaginary part is tiny, and divided out. All roots are then polished against the
		/// undeflated a and sorted by ascending real part.
		/// </summary>
		private static void FindRoots(Complex[] a, Complex[] r, int M)
		{
			float eps = 1E-06f;
			if (M != LPC.LM)
			{
				LPC.ad = new Complex[M + 1];
				LPC.LM = M;
			}
			for (int i = 0; i <= M; i++)
			{
				LPC.ad[i] = a[i];
			}
			for (int i = M; i > 0; i--)
			{
				Complex root = new Complex(0f, 0f);
				root = LPC.Laguerre(LPC.ad, i, root, eps, 0);
				if (Math.Abs(root.Im) <= 2.0 * (double)eps * (double)Math.Abs(root.Re))
				{
					root.Im = 0f;
				}
				r[i - 1] = root;
				// Synthetic division by (z - root): ad[0..i-1] becomes the quotient and the
				// remainder is dropped.
				Complex carry = LPC.ad[i];
				for (int j = i - 1; j >= 0; j--)
				{
					Complex coefficient = LPC.ad[j];
					LPC.ad[j] = carry;
					carry = root * carry + coefficient;
				}
			}
			for (int i = 0; i < M; i++)
			{
				r[i] = LPC.Laguerre(a, M, r[i], eps, 1);
			}
			for (int i = 0; i < M - 1; i++)
			{
				for (int j = i + 1; j < M; j++)
				{
					if (r[j].Re < r[i].Re)
					{
						Complex temp = r[i];
						r[i] = r[j];
						r[j] = temp;
					}
				}
			}
		}
		/// <summary>
		/// P = 0 stops when the step is within eps of |x|. A nonzero P stops after 10 iterations
		/// once a step fails to shrink. Both stop when x no longer changes, and after 100
		/// iterations the last x is returned.
		/// </summary>
		private static Complex Laguerre(Complex[] a, int M, Complex x, float eps, int P)
		{
			float previousStep = x.GetModulus();
			float tiny = 1E-08f;
			int iterations = 0;
			for (int i = 0; i < 100; i++)
			{
				Complex value = a[M];
				Complex d1 = new Complex(0f, 0f);
				Complex d2 = new Complex(0f, 0f);
				// Horner's scheme yields the value, the first derivative d1, and half the second
				// derivative d2, which is why h uses 2*d2.
				for (int j = M - 1; j >= 0; j--)
				{
					d2 = x * d2 + d1;
					d1 = x * d1 + value;
					value = x * value + a[j];
				}
				Complex step;
				// At a near-zero value the step is 0, so the next check returns x. With both
				// derivatives near zero, a real step of |value/a[M]|^(1/M) moves x off the flat
				// spot.
				if (value.GetModulus() <= tiny)
				{
					step = new Complex(0f, 0f);
				}
				else if (d1.GetModulus() <= tiny && d2.GetModulus() <= tiny)
				{
					Complex ratio = value / a[M];
					step.Re = (float)Math.Pow((double)ratio.GetModulus(), (double)(1f / (float)M));
					step.Im = 0f;
				}
				else
				{
					Complex g = d1 / value;
					Complex g2 = g * g;
					Complex h = g2 - 2f * d2 / value;
					Complex root = (float)(M - 1) * ((float)M * h - g2);
					root = root.GetSquareRoot();
					Complex plus = g + root;
					Complex minus = g - root;
					// Keeps the denominator with the larger modulus, which gives the smaller step.
					if (plus.GetModulus() < minus.GetModulus())
					{
						plus = minus;
					}
					value.Re = (float)M;
					value.Im = 0f;
					step = value / plus;
				}
				Complex next = x - step;
				if (next.Re == x.Re && next.Im == x.Im)
				{
					return x;
				}
				x = next;
				if (P != 0)
				{
					iterations++;
					float modulus = step.GetModulus();
					if (iterations > 9 && modulus >= previousStep)
					{
						return x;
					}
					previousStep = modulus;
				}
				else if (step.GetModulus() <= eps * x.GetModulus())
				{
					return x;
				}
			}
			Debug.WriteLine("Laguerre: root convergence failure");
			return x;
		}
		/// <summary>
		/// Any value other than NoAction makes Analyze call CheckRoots.
		/// </summary>
		public enum StabilityCheck
		{
			NoAction,
			MovePolesInsideUnitCircle,
			MovePolesOntoUnitCircles
		}
	}
}
