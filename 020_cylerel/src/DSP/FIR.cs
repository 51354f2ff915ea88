/*
 * Designs finite impulse response coefficients in three ways. A Kaiser-windowed design is stored
 * into the inherited feedforward coefficients. Static window-method designs build a lowpass from a
 * sinc and derive highpass, bandstop and bandpass from it by inversion and summation. A Remez
 * exchange equiripple design builds a dense frequency grid and picks evenly spaced trial
 * extremals. It then repeats three steps until isDone reports equal ripple: fit an
 * alternating-error interpolant (CalcParms), measure weighted error on the grid (CalcError), and
 * move the extremals to the error peaks (Search). The final interpolant is sampled at numtaps
 * frequencies and turned into taps by FreqSample.
 */
using System;
using System.Diagnostics;

namespace cylerel.DSP
{
	public class FIR : Filter
	{
		/// <summary>
		/// Grid points per extremal. CreateDenseGrid spaces the grid by 0.5/(GridDensity*r), so
		/// with r = 16 the step is 0.5/256 ≈ 0.00195 cycles per sample, and DesignWithRemezExchange
		/// sizes its arrays with the same density.
		/// </summary>
		private static double GridDensity = 16.0;
		public enum FIRType
		{
			Unknown,
			LowPass,
			HighPass,
			BandPass
		}
		/// <summary>
		/// Values line up with the type argument of DesignWithRemezExchange: 1 selects symmetric
		/// taps, every other value gives antisymmetric taps, and 2 also divides weights by
		/// frequency.
		/// </summary>
		public enum FIRRemezDesignType
		{
			Bandpass = 1,
			Differentiator,
			Hilbert
		}
		public enum FIRRemezDesignDesired
		{
			Negative,
			Positive
		}
		/// <summary>
		/// f1, f2 and trBand are in the units of srate, and atten is in dB. The result has taps + 1
		/// coefficients (an odd count), symmetric about index half and scaled so the sampled
		/// magnitude peak is 0 dB. It replaces BCoeffs, which also resets the input history.
		/// </summary>
		public void Design(FIR.FIRType filterType, float f1, float f2, float trBand, float atten, float srate)
		{
			float beta = 0f;
			float nyquist = 0.5f * srate;
			int points = 512;
			// Length estimate forced even, so taps + 1 is odd. Example: atten 60, trBand 100,
			// srate 8000 gives nyquist 4000 and 52.05 / 0.359 + 1 ≈ 145.99, truncated to 145, so
			// taps = 290 and half = 145.
			int taps = 2 * (int)(((double)atten - 7.95) / (14.36 * (double)trBand / (double)nyquist) + 1.0);
			// Beta depends on the attenuation range: at 60 dB beta = 0.1102 * 51.3 ≈ 5.65, and at
			// 21 dB or less beta is 0.
			if (atten >= 50f)
			{
				beta = 0.1102f * (atten - 8.7f);
			}
			else if (atten > 21f)
			{
				beta = 0.5842f * (float)Math.Exp((double)(0.4f * (float)Math.Log((double)(atten - 21f)))) + 0.07886f * (atten - 21f);
			}
			if (atten <= 21f)
			{
				beta = 0f;
			}
			float i0Beta = MathUtils.I0(beta);
			int half = taps / 2;
			// Only indices 1..half are filled; index 0 is never read because the center tap is set
			// directly from width.
			float[] kaiser = new float[half + 1];
			for (int j = 1; j <= half; j++)
			{
				kaiser[j] = MathUtils.I0(beta * (float)Math.Sqrt((double)(1f - MathUtils.Sqr((float)j / (float)half)))) / i0Beta;
			}
			float center = 0f;
			float width = 0f;
			// center and width are in radians per sample: a lowpass prototype of half-width width
			// is shifted to center by the cosine factor below. Lowpass and highpass widen the edge
			// by half the transition band. For Unknown both stay 0, so every coefficient comes out
			// 0.
			switch (filterType)
			{
			case FIR.FIRType.LowPass:
				center = 0f;
				width = 3.14159274f * (f2 + 0.5f * trBand) / nyquist;
				break;
			case FIR.FIRType.HighPass:
				center = 3.14159274f;
				width = 3.14159274f * (1f - (f1 - 0.5f * trBand) / nyquist);
				break;
			case FIR.FIRType.BandPass:
				center = 1.57079637f * (f1 + f2) / nyquist;
				width = 1.57079637f * (f2 - f1 + trBand) / nyquist;
				break;
			}
			double[] coeffs = new double[taps + 1];
			coeffs[0] = (double)(width / 3.14159274f);
			// Writes the one-sided prototype taps into indices 1..half; the next two loops
			// rearrange them around the center.
			for (int j = 1; j <= half; j++)
			{
				coeffs[j] = Math.Sin((double)((float)j * width)) * (double)(float)Math.Cos((double)((float)j * center)) * (double)kaiser[j] / (double)((float)j * 3.14159274f);
			}
			// Copies taps 1..half up to half+1..taps. This must run before the mirror loop, which
			// reads the upper half. Afterwards index half still holds the outermost tap, which is
			// why it is reset below.
			for (int j = half + 1; j <= taps; j++)
			{
				coeffs[j] = coeffs[j - half];
			}
			// Mirrors the upper half into 0..half-1, so coeffs[half - k] equals coeffs[half + k]
			// and the taps are linear phase.
			for (int j = 0; j <= half - 1; j++)
			{
				coeffs[j] = coeffs[taps - j];
			}
			coeffs[half] = (double)(width / 3.14159274f);
			float[] response = new float[points + 1];
			float peak = -100f;
			float dbScale = 10f / (float)Math.Log(10.0);
			float step = 3.14159274f / (float)points;
			// Samples the response at points + 1 = 513 frequencies from 0 to pi; 10/ln(10) *
			// ln(|H|^2) equals 20*log10|H| in dB.
			for (int j = 0; j <= points; j++)
			{
				double omega = (double)((float)j * step);
				double re = 0.0;
				double im = 0.0;
				for (int l = 0; l <= taps; l++)
				{
					double cos = (double)(float)Math.Cos((double)l * omega);
					double sin = (double)(float)Math.Sin((double)l * omega);
					re += cos * coeffs[l];
					im += sin * coeffs[l];
				}
				response[j] = dbScale * (float)Math.Log((double)(MathUtils.Sqr((float)re) + MathUtils.Sqr((float)im)));
				peak = Math.Max(peak, response[j]);
			}
			// Scales so the peak becomes 0 dB: a peak of +6 dB gives norm = 10^-0.3 ≈ 0.5.
			float norm = (float)Math.Pow(10.0, -0.05 * (double)peak);
			for (int j = 0; j <= taps; j++)
			{
				coeffs[j] *= (double)norm;
			}
			base.BCoeffs = coeffs;
		}
		/// <summary>
		/// freq is a fraction of the sample rate (0 to 0.5), since the sinc is
		/// sin(2*pi*freq*n)/(pi*n); sinc and window are multiplied element by element.
		/// </summary>
		public static double[] DesignLowpass(double freq, uint N, Window.WindowType windowType)
		{
			double[] coeffs = FIR.generateSinc((int)N, freq);
			float[] window = Window.CreateWindow(windowType, N, new float[0]);
			for (uint i = 0u; i < N; i += 1u)
			{
				coeffs[i] *= (double)window[i];
			}
			return coeffs;
		}
		/// <summary>
		/// Negating the lowpass and adding 1 at index (N-1)/2 subtracts it from a unit impulse; for
		/// odd N such as 31 that index (15) is the center tap.
		/// </summary>
		public static double[] DesignHighpass(double freq, uint N, Window.WindowType windowType)
		{
			double[] coeffs = FIR.DesignLowpass(freq, N, windowType);
			for (uint i = 0u; i < N; i += 1u)
			{
				coeffs[i] *= -1.0;
			}
			coeffs[(N - 1u) / 2u] += 1.0;
			return coeffs;
		}
		/// <summary>
		/// Sum of a lowpass at freq1 and a highpass at freq2: it passes below freq1 and above
		/// freq2, so a stop band exists only when freq1 is below freq2.
		/// </summary>
		public static double[] DesignBandstop(double freq1, double freq2, uint N, Window.WindowType windowType)
		{
			double[] coeffs = FIR.DesignLowpass(freq1, N, windowType);
			double[] highpass = FIR.DesignHighpass(freq2, N, windowType);
			for (uint i = 0u; i < N; i += 1u)
			{
				coeffs[i] += highpass[i];
			}
			return coeffs;
		}
		/// <summary>
		/// Inverts the band-stop the same way DesignHighpass inverts a lowpass, leaving the band
		/// between freq1 and freq2.
		/// </summary>
		public static double[] DesignBandpass(double freq1, double freq2, uint N, Window.WindowType windowType)
		{
			double[] coeffs = FIR.DesignBandstop(freq1, freq2, N, windowType);
			for (uint i = 0u; i < N; i += 1u)
			{
				coeffs[i] *= -1.0;
			}
			coeffs[(N - 1u) / 2u] += 1.0;
			return coeffs;
		}
		/// <summary>
		/// The center sample takes the limit value 2*freq and is reached only for odd N; for even N
		/// no offset is zero, so the division never meets 0. Every other sample passes through
		/// float before the division.
		/// </summary>
		private static double[] generateSinc(int N, double freq)
		{
			double last = (double)(N - 1);
			double[] sinc = new double[N];
			for (int i = 0; i < N; i++)
			{
				if ((double)i == last / 2.0)
				{
					sinc[i] = 2.0 * freq;
				}
				else
				{
					double offset = (double)i - last / 2.0;
					sinc[i] = (float)Math.Sin(6.2831853071795862 * freq * offset) / (3.1415926535897931 * offset);
				}
			}
			return sinc;
		}
		/// <summary>
		/// Fills Grid, D and W with evenly spaced frequencies plus each band's desired value and
		/// weight. bands holds edge pairs [low0, high0, low1, high1, ...] in cycles per sample, and
		/// raising bands[0] changes the caller's array. A band of width w gets round(w/delta)
		/// points, and its last point is forced to the exact upper edge.
		/// </summary>
		private static void CreateDenseGrid(int r, int numtaps, int numband, double[] bands, double[] des, double[] weight, int gridsize, double[] Grid, double[] D, double[] W, int symmetry)
		{
			double delta = 0.5 / (FIR.GridDensity * (double)r);
			// Antisymmetric designs divide by a sine factor that is 0 at frequency 0, so the grid
			// must not start there.
			if (symmetry == 0 && delta > bands[0])
			{
				bands[0] = delta;
			}
			int index = 0;
			for (int i = 0; i < numband; i++)
			{
				Grid[index] = bands[2 * i];
				double low = bands[2 * i];
				double high = bands[2 * i + 1];
				int points = (int)((high - low) / delta + 0.5);
				for (int j = 0; j < points; j++)
				{
					D[index] = des[i];
					W[index] = weight[i];
					Grid[index] = low;
					low += delta;
					index++;
				}
				Grid[index - 1] = high;
			}
			// For antisymmetric odd-length filters the factor sin(2*pi*f) is also 0 at 0.5, so the
			// last point is pulled below it.
			if (symmetry == 0 && Grid[gridsize - 1] > 0.5 - delta && numtaps % 2 != 0)
			{
				Grid[gridsize - 1] = 0.5 - delta;
			}
		}
		/// <summary>
		/// Spreads r+1 extremal indices evenly over the grid; for r = 3 and gridsize 97 they are 0,
		/// 32, 64 and 96.
		/// </summary>
		private static void InitialGuess(int r, ref int[] Ext, int gridsize)
		{
			for (int i = 0; i <= r; i++)
			{
				Ext[i] = i * (gridsize - 1) / r;
			}
		}
		/// <summary>
		/// Maps the extremal frequencies to x = cos(2*pi*f) and computes barycentric weights ad and
		/// the deviation delta. It also computes the values y the interpolant must hit: D minus
		/// delta/W with alternating sign. ComputeA reuses ad, x and y.
		/// </summary>
		private static void CalcParms(int r, int[] Ext, double[] Grid, double[] D, double[] W, ref double[] ad, ref double[] x, ref double[] y)
		{
			for (int i = 0; i <= r; i++)
			{
				x[i] = Math.Cos(6.2831853071795862 * Grid[Ext[i]]);
			}
			// The product over k is taken in interleaved passes of stride step. For r = 20, step =
			// 2: even indices first, then odd. Only the order of multiplication changes.
			int step = (r - 1) / 15 + 1;
			for (int i = 0; i <= r; i++)
			{
				double product = 1.0;
				double xi = x[i];
				for (int j = 0; j < step; j++)
				{
					for (int k = j; k <= r; k += step)
					{
						if (k != i)
						{
							product *= 2.0 * (xi - x[k]);
						}
					}
				}
				// Replaces a near-zero product by +1e-5, sign dropped, so coincident extremals do
				// not produce an unbounded weight.
				if (Math.Abs(product) < 1E-05)
				{
					product = 1E-05;
				}
				ad[i] = 1.0 / product;
			}
			double numerator = 0.0;
			double denominator = 0.0;
			double sign = 1.0;
			for (int i = 0; i <= r; i++)
			{
				numerator += ad[i] * D[Ext[i]];
				denominator += sign * ad[i] / W[Ext[i]];
				sign = -sign;
			}
			// delta is the signed ripple that makes the weighted error alternate across the r+1
			// extremals.
			double delta = numerator / denominator;
			sign = 1.0;
			for (int i = 0; i <= r; i++)
			{
				y[i] = D[Ext[i]] - sign * delta / W[Ext[i]];
				sign = -sign;
			}
		}
		/// <summary>
		/// Barycentric evaluation of the interpolant at freq. If freq lies within 1e-7 (in x) of an
		/// extremal, the sum would divide by nearly zero, so that extremal's y is returned
		/// directly.
		/// </summary>
		private static double ComputeA(double freq, int r, double[] ad, double[] x, double[] y)
		{
			double denominator = 0.0;
			double numerator = 0.0;
			double xc = Math.Cos(6.2831853071795862 * freq);
			for (int i = 0; i <= r; i++)
			{
				double c = xc - x[i];
				if (Math.Abs(c) < 1E-07)
				{
					numerator = y[i];
					denominator = 1.0;
					break;
				}
				c = ad[i] / c;
				denominator += c;
				numerator += c * y[i];
			}
			return numerator / denominator;
		}
		/// <summary>
		/// Weighted error E = W * (D - A) at every grid point; Search reads its signs and
		/// magnitudes.
		/// </summary>
		private static void CalcError(int r, double[] ad, double[] x, double[] y, int gridsize, double[] Grid, double[] D, double[] W, ref double[] E)
		{
			for (int i = 0; i < gridsize; i++)
			{
				double response = FIR.ComputeA(Grid[i], r, ad, x, y);
				E[i] = W[i] * (D[i] - response);
			}
		}
		/// <summary>
		/// Collects grid indices where E is a positive local maximum or a negative local minimum,
		/// endpoints included. It then drops one candidate per pass until r+1 remain and copies
		/// them into Ext.
		/// </summary>
		private static void Search(int r, ref int[] Ext, int gridsize, double[] E)
		{
			int[] found = new int[2 * r];
			int count = 0;
			if ((E[0] > 0.0 && E[0] > E[1]) || (E[0] < 0.0 && E[0] < E[1]))
			{
				found[count++] = 0;
			}
			for (int i = 1; i <= gridsize - 2; i++)
			{
				if ((E[i] >= E[i - 1] && E[i] > E[i + 1] && E[i] > 0.0) || (E[i] <= E[i - 1] && E[i] < E[i + 1] && E[i] < 0.0))
				{
					found[count++] = i;
				}
			}
			int last = gridsize - 1;
			if ((E[last] > 0.0 && E[last] > E[last - 1]) || (E[last] < 0.0 && E[last] < E[last - 1]))
			{
				found[count++] = last;
			}
			// Each pass scans the candidates in order, tracking the smallest |E|, and stops at the
			// first neighbour pair with the same sign; that smallest one is removed. When all
			// alternate and only one excess remains, the smaller end is dropped instead, so
			// alternation is kept.
			for (int extra = count - (r + 1); extra > 0; extra--)
			{
				int up;
				if (E[found[0]] > 0.0)
				{
					up = 1;
				}
				else
				{
					up = 0;
				}
				int remove = 0;
				int alternating = 1;
				for (int k = 1; k < count; k++)
				{
					if (Math.Abs(E[found[k]]) < Math.Abs(E[found[remove]]))
					{
						remove = k;
					}
					if (up != 0 && E[found[k]] < 0.0)
					{
						up = 0;
					}
					else if (up == 0 && E[found[k]] > 0.0)
					{
						up = 1;
					}
					else
					{
						alternating = 0;
						break;
					}
				}
				if (alternating != 0 && extra == 1)
				{
					if (Math.Abs(E[found[count - 1]]) < Math.Abs(E[found[0]]))
					{
						remove = count - 1;
					}
					else
					{
						remove = 0;
					}
				}
				// Shifts later candidates left over the removed slot.
				for (int k = remove; k < count; k++)
				{
					found[k] = found[k + 1];
				}
				count--;
			}
			for (int i = 0; i <= r; i++)
			{
				Ext[i] = found[i];
			}
		}
		/// <summary>
		/// Turns amplitude samples A[j] at frequencies j/N into N taps by an inverse DFT centred at
		/// (N-1)/2. It uses cosine sums for symmetric taps and sine sums for antisymmetric ones,
		/// with separate limits for odd and even N. Only A[0..N/2] are read.
		/// </summary>
		private static void FreqSample(int N, ref double[] A, ref double[] h, int symm)
		{
			double center = ((double)N - 1.0) / 2.0;
			if (symm == 1)
			{
				if (N % 2 != 0)
				{
					for (int i = 0; i < N; i++)
					{
						double sum = A[0];
						double angle = 6.2831853071795862 * ((double)i - center) / (double)N;
						for (int j = 1; (double)j <= center; j++)
						{
							sum += 2.0 * A[j] * Math.Cos(angle * (double)j);
						}
						h[i] = sum / (double)N;
					}
					return;
				}
				for (int i = 0; i < N; i++)
				{
					double sum = A[0];
					double angle = 6.2831853071795862 * ((double)i - center) / (double)N;
					for (int j = 1; j <= N / 2 - 1; j++)
					{
						sum += 2.0 * A[j] * Math.Cos(angle * (double)j);
					}
					h[i] = sum / (double)N;
				}
				return;
			}
			if (N % 2 != 0)
			{
				for (int i = 0; i < N; i++)
				{
					double sum = 0.0;
					double angle = 6.2831853071795862 * ((double)i - center) / (double)N;
					for (int j = 1; (double)j <= center; j++)
					{
						sum += 2.0 * A[j] * Math.Sin(angle * (double)j);
					}
					h[i] = sum / (double)N;
				}
				return;
			}
			for (int i = 0; i < N; i++)
			{
				// Even-length antisymmetric taps add the half-rate term A[N/2]; sin(pi*(i -
				// center)) is ±1 because i - center is a half-integer.
				double sum = A[N / 2] * Math.Sin(3.1415926535897931 * ((double)i - center));
				double angle = 6.2831853071795862 * ((double)i - center) / (double)N;
				for (int j = 1; j <= N / 2 - 1; j++)
				{
					sum += 2.0 * A[j] * Math.Sin(angle * (double)j);
				}
				h[i] = sum / (double)N;
			}
		}
		/// <summary>
		/// Converged when the extremal error magnitudes differ by less than 0.01% of the largest:
		/// max 0.01 and min 0.0099995 give 5e-5, so the loop stops. If every error is 0, 0/0 is NaN
		/// and the test is false.
		/// </summary>
		private static bool isDone(int r, ref int[] Ext, double[] E)
		{
			double min;
			double max;
			min = (max = Math.Abs(E[Ext[0]]));
			for (int i = 1; i <= r; i++)
			{
				double current = Math.Abs(E[Ext[i]]);
				if (current < min)
				{
					min = current;
				}
				if (current > max)
				{
					max = current;
				}
			}
			return (max - min) / max < 0.0001;
		}
		/// <summary>
		/// Equiripple design into h, which must already hold numtaps elements; type follows
		/// FIRRemezDesignType. r + 1 is the number of extremals: numtaps 31 with type 1 gives r =
		/// 16 and 17 extremals.
		/// </summary>
		public static void DesignWithRemezExchange(ref double[] h, int numtaps, int numband, double[] bands, double[] des, double[] weight, int type)
		{
			int symmetry;
			if (type == 1)
			{
				symmetry = 1;
			}
			else
			{
				symmetry = 0;
			}
			int r = numtaps / 2;
			if (numtaps % 2 != 0 && symmetry == 1)
			{
				r++;
			}
			int gridsize = 0;
			for (int i = 0; i < numband; i++)
			{
				// Uses the same rounding as CreateDenseGrid, since 2*r*GridDensity equals 1/delta.
				// A band from 0 to 0.2 with r = 16 gives (int)(512*0.2 + 0.5) = 102 points.
				gridsize += (int)((double)(2 * r) * FIR.GridDensity * (bands[2 * i + 1] - bands[2 * i]) + 0.5);
			}
			// One point fewer for antisymmetric designs, where CreateDenseGrid may raise the first
			// edge to delta.
			if (symmetry == 0)
			{
				gridsize--;
			}
			double[] grid = new double[gridsize];
			double[] desired = new double[gridsize];
			double[] weights = new double[gridsize];
			double[] error = new double[gridsize];
			int[] ext = new int[r + 1];
			double[] amplitudes = new double[r + 1];
			double[] ad = new double[r + 1];
			double[] xs = new double[r + 1];
			double[] ys = new double[r + 1];
			FIR.CreateDenseGrid(r, numtaps, numband, bands, des, weight, gridsize, grid, desired, weights, symmetry);
			FIR.InitialGuess(r, ref ext, gridsize);
			// Differentiator: weights where the desired value is nonzero are divided by the grid
			// frequency.
			if (type == 2)
			{
				for (int i = 0; i < gridsize; i++)
				{
					if (desired[i] > 0.0001)
					{
						weights[i] /= grid[i];
					}
				}
			}
			// The response equals a fixed factor Q(f) times a cosine polynomial. Desired is
			// therefore divided by Q and weight multiplied by it, so the exchange fits only that
			// polynomial; odd symmetric lengths need no factor.
			if (symmetry == 1)
			{
				if (numtaps % 2 == 0)
				{
					for (int i = 0; i < gridsize; i++)
					{
						double factor = Math.Cos(3.1415926535897931 * grid[i]);
						desired[i] /= factor;
						weights[i] *= factor;
					}
				}
			}
			else if (numtaps % 2 != 0)
			{
				for (int i = 0; i < gridsize; i++)
				{
					double factor = Math.Sin(6.2831853071795862 * grid[i]);
					desired[i] /= factor;
					weights[i] *= factor;
				}
			}
			else
			{
				for (int i = 0; i < gridsize; i++)
				{
					double factor = Math.Sin(3.1415926535897931 * grid[i]);
					desired[i] /= factor;
					weights[i] *= factor;
				}
			}
			int maxIterations = 40;
			int iteration;
			// At most 40 rounds; each refits to the current extremals, recomputes the error and
			// moves the extremals.
			for (iteration = 0; iteration < maxIterations; iteration++)
			{
				FIR.CalcParms(r, ext, grid, desired, weights, ref ad, ref xs, ref ys);
				FIR.CalcError(r, ad, xs, ys, gridsize, grid, desired, weights, ref error);
				FIR.Search(r, ref ext, gridsize, error);
				if (FIR.isDone(r, ref ext, error))
				{
					break;
				}
			}
			if (iteration == maxIterations)
			{
				Debug.WriteLine("Reached maximum iteration count. Results may be bad.");
			}
			// Search has moved the extremals since the last fit, so the interpolant is fitted once
			// more before sampling.
			FIR.CalcParms(r, ext, grid, desired, weights, ref ad, ref xs, ref ys);
			// Samples the fit at f = i/numtaps and multiplies back by Q(f), giving the amplitudes
			// FreqSample expects.
			for (int i = 0; i <= numtaps / 2; i++)
			{
				double factor;
				if (symmetry == 1)
				{
					if (numtaps % 2 != 0)
					{
						factor = 1.0;
					}
					else
					{
						factor = Math.Cos(3.1415926535897931 * (double)i / (double)numtaps);
					}
				}
				else if (numtaps % 2 != 0)
				{
					factor = Math.Sin(6.2831853071795862 * (double)i / (double)numtaps);
				}
				else
				{
					factor = Math.Sin(3.1415926535897931 * (double)i / (double)numtaps);
				}
				amplitudes[i] = FIR.ComputeA((double)i / (double)numtaps, r, ad, xs, ys) * factor;
			}
			FIR.FreqSample(numtaps, ref amplitudes, ref h, symmetry);
		}
	}
}
