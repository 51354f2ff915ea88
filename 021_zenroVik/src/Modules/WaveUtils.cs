/*
 * Builds band-limited wavetable oscillators from a harmonic spectrum. Each factory fills a
 * spectrum, or transforms given samples into one, and hands it to fillTables, which cuts it into
 * octave bands of shrinking harmonic count. makeWaveTable turns each band back into a waveform,
 * normalises it and registers it with the frequency limit it covers. One radix-2 fft serves both
 * directions, so table lengths must be powers of two.
 */
using System;

using zenroVik;


namespace zenroVik.Modules
{
	public class WaveUtils
	{
		/// <summary>
		/// Zeroes DC and Nyquist, finds the highest nonzero harmonic top, then emits one table per
		/// halving of top; the 2048-point saw goes 1023, 511, ... 1 for 10 tables, the sine gives
		/// one.
		/// </summary>
		private static void fillTables (WaveTableOsc osc, double[] freqWaveRe, double[] freqWaveIm, int numSamples)
		{
			freqWaveIm [0] = freqWaveRe [0] = 0.0;
			freqWaveIm [numSamples / 2] = freqWaveRe [numSamples / 2] = 0.0;

			int top;
			// Scans down from Nyquist for the last bin above 0.000001; a silent spectrum stops at
			// 0 and builds no tables.
			for (top = numSamples / 2; Math.Abs (freqWaveRe [top]) + Math.Abs (freqWaveIm [top]) < 0.000001 && top != 0; top--) {
			}

			// topFreq * top stays near 2/3 as topFreq doubles and top halves; top 1023 starts it
			// at about 0.00065.
			double topFreq = 2.0 / 3.0 / (double)top;
			double[] bandRe = new double[numSamples];
			double[] bandIm = new double[numSamples];
			double scale = 0.0;
			while (top != 0) {
				int i;
				for (i = 0; i < numSamples; i++) {
					bandIm [i] = bandRe [i] = 0.0;
				}
				// Keeps harmonics 1..top and their mirrored negative bins, leaving higher ones
				// zero.
				for (i = 1; i <= top; i++) {
					bandRe [i] = freqWaveRe [i];
					bandIm [i] = freqWaveIm [i];
					bandRe [numSamples - i] = freqWaveRe [numSamples - i];
					bandIm [numSamples - i] = freqWaveIm [numSamples - i];
				}
				// scale from the first, fullest band carries over so later tables share its gain.
				scale = makeWaveTable (osc, numSamples, bandRe, bandIm, scale, topFreq);
				topFreq *= 2;
				top >>= 1;
			}
		}

		public static WaveTableOsc sawOsc ()
		{

			const int numSamples = 2048;
			int i;
			double[] real = new double [numSamples];
			double[] imaginary = new double [numSamples];

			for (i = 0; i < numSamples; i++) {
				imaginary [i] = 0.0;
			}

			real [0] = real [numSamples / 2] = 0.0;

			// A real part odd about the centre (X[N-i] = -X[i]) transforms into a purely imaginary
			// sum of sines, which is why makeWaveTable reads only ai; amplitudes fall as 1/i.
			for (i = 1; i < numSamples / 2; i++) {
				real [i] = 1.0 / (float)i;
				real [numSamples - i] = -real [i];
			}

			WaveTableOsc osc = new WaveTableOsc ();
			fillTables (osc, real, imaginary, numSamples);

			return osc;
		}

		private static void fillTables (SampleOsc osc, double[] freqWaveRe, double[] freqWaveIm, int numSamples)
		{
			freqWaveIm [0] = freqWaveRe [0] = 0.0;
			freqWaveIm [numSamples / 2] = freqWaveRe [numSamples / 2] = 0.0;

			int top;
			for (top = numSamples / 2; Math.Abs (freqWaveRe [top]) + Math.Abs (freqWaveIm [top]) < 0.000001 && top != 0; top--) {
			}

			double topFreq = 2.0 / 3.0 / (double)top;
			double[] bandRe = new double[numSamples];
			double[] bandIm = new double[numSamples];
			double scale = 0.0;
			while (top != 0) {
				int i;
				for (i = 0; i < numSamples; i++) {
					bandIm [i] = bandRe [i] = 0.0;
				}
				for (i = 1; i <= top; i++) {
					bandRe [i] = freqWaveRe [i];
					bandIm [i] = freqWaveIm [i];
					bandRe [numSamples - i] = freqWaveRe [numSamples - i];
					bandIm [numSamples - i] = freqWaveIm [numSamples - i];
				}
				scale = makeWaveTable (osc, numSamples, bandRe, bandIm, scale, topFreq);
				topFreq *= 2;
				top >>= 1;
			}
		}

		public static WaveTableOsc sineOsc ()
		{

			const int numSamples = 2048;
			int i;
			double[] real = new double [numSamples];
			double[] imaginary = new double [numSamples];

			for (i = 0; i < numSamples; i++) {
				imaginary [i] = 0.0;
			}

			real [0] = real [numSamples / 2] = 0.0;

			real [1] = 1.0;
			real [numSamples - 1] = -real [1];

			WaveTableOsc osc = new WaveTableOsc ();
			fillTables (osc, real, imaginary, numSamples);

			return osc;
		}
		public static WaveTableOsc pulseOsc ()
		{

			const int numSamples = 2048;
			int i;
			double[] real = new double [numSamples];
			double[] imaginary = new double [numSamples];

			for (i = 0; i < numSamples; i++) {
				imaginary [i] = 0.0;
			}

			real [0] = real [numSamples / 2] = 0.0;

			for (i = 1; i < numSamples / 2; i++) {
				// Odd harmonics only, at 1/i.
				if ((i & 1) == 1) {
					real [i] = 1.0 / (float)i;
					real [numSamples - i] = -real [i];
				}
			} 

			WaveTableOsc osc = new WaveTableOsc ();
			fillTables (osc, real, imaginary, numSamples);

			return osc;
		}

		public static WaveTableOsc triangleOsc ()
		{

			const int numSamples = 2048;
			int i;
			double[] real = new double [numSamples];
			double[] imaginary = new double [numSamples];

			for (i = 0; i < numSamples; i++) {
				imaginary [i] = 0.0;
			}

			real [0] = real [numSamples / 2] = 0.0;

			for (i = 1; i < numSamples / 2; i++) {
				if ((i & 1) == 1) {
					// Odd harmonics only, falling as 1/i².
					real [i] = 1.0 / (float)(i * i);
					real [numSamples - i] = -real [i];
				}
			} 

			WaveTableOsc osc = new WaveTableOsc ();
			fillTables (osc, real, imaginary, numSamples);

			return osc;
		}

		public static WaveTableOsc waveOsc (double[] waveSamples, int tableLen)
		{
			int i;

			double[] real = new double [tableLen];
			double[] imaginary = new double [tableLen];

			for (i = 0; i < tableLen; i++) {
				// Samples sit in the imaginary part and the forward transform yields their
				// spectrum; waveSamples needs at least tableLen values.
				imaginary [i] = waveSamples [i];
				real [i] = 0.0;
			}

			fft (tableLen, real, imaginary);

			WaveTableOsc osc = new WaveTableOsc ();
			fillTables (osc, real, imaginary, tableLen);

			return osc;
		}

		public static SampleOsc sampleOsc (double[] waveSamples, int tableLen)
		{
			int i;

			double[] real = new double [tableLen];
			double[] imaginary = new double [tableLen];


			for (i = 0; i < tableLen; i++) {
				imaginary [i] = waveSamples [i];
				real [i] = 0.0;
			}

			fft (tableLen, real, imaginary);

			SampleOsc osc = new SampleOsc ();
			fillTables (osc, real, imaginary, tableLen);

			return osc;
		}

		public static float makeWaveTable (WaveTableOsc osc, int len, double[] ar, double[] ai, double scale, double topFreq)
		{
			fft (len, ar, ai);

			// scale 0 asks for a fresh gain of 0.999 over the peak magnitude, putting the loudest
			// sample just below 1 and absorbing the transform's unnormalised N-fold gain.
			if (scale == 0.0) {
				double smax = 0.0;
				for (int i = 0; i < len; i++) {
					double s = Math.Abs (ai [i]);
					if (smax < s)
						smax = s;
				}
				scale = 1.0 / smax * 0.999;
			}

			float[] m = new float[len];
			int j;
			for (j = 0; j < len; j++) {
				m [j] = (float)(ai [j] * scale);
			}
			/* add the array to the oscillator */
			if (osc.AddWaveTable (len, m, topFreq) != 0) {
				scale = 0.0;
			}

			return (float)(scale);
		}

		public static float makeWaveTable (SampleOsc osc, int len, double[] ar, double[] ai, double scale, double topFreq)
		{
			fft (len, ar, ai);

			if (scale == 0.0) {
				double smax = 0.0;
				for (int i = 0; i < len; i++) {
					double s = Math.Abs (ai [i]);
					if (smax < s)
						smax = s;
				}
				scale = 1.0 / smax * 0.999;
			}

			float[] m = new float[len];
			int j;
			for (j = 0; j < len; j++) {
				m [j] = (float)(ai [j] * scale);
			}
			/* add the array to the oscillator */
			if (osc.AddWaveTable (len, m, topFreq) != 0) {
				scale = 0.0;
			}

			return (float)(scale);
		}

		/// <summary>
		/// In-place unnormalised radix-2 decimation-in-time transform with kernel e^(-i2πkn/N);
		/// loop indices are 1-based and shifted by one on access.
		/// </summary>
		private static void fft (int N, double[] ar, double[] ai)
		{
			int i, j, k, l, m, n, q, r;
			double p;

			/* Calculate the number of stages */
			int N2 = N / 2;
			int NM1 = N - 1;
			n = N;
			m = 0;
			// m = log2 N stages; 2048 gives 11.
			while ((n >>= 1) != 0)
				m++;
 
			/* Do the bit reversal */
			j = 1;
			for (i = 1; i <= NM1; i++) {
				if (i < j) {
					/* Swap a[i] and a[j] */
					p = ar [j - 1];
					ar [j - 1] = ar [i - 1];
					ar [i - 1] = p;
 
					p = ai [j - 1];
					ai [j - 1] = ai [i - 1];
					ai [i - 1] = p;
				}
 
				// j tracks the bit reversal of i; the i < j test swaps each pair once.
				k = N2;
				while (k < j) {
					j -= k;
					k /= 2;
				}
				j += k;
			}
 
			/* compute the FFT */
			q = 1;
			for (l = 1; l <= m; l++) {
				r = q;
				q *= 2;
				double ur = 1.0;
				double ui = 0.0;
				// Twiddle step e^(-iπ/r); ur, ui rotate by it once per butterfly group.
				double wr = Math.Cos (Math.PI / (float)r);
				double wi = -Math.Sin (Math.PI / (float)r);
				for (i = 1; i <= r; i++) {
					for (j = i; j <= N; j += q) {
						k = j + r;
						double tr = ar [k - 1] * ur - ai [k - 1] * ui;
						double ti = ar [k - 1] * ui + ai [k - 1] * ur;
						ar [k - 1] = ar [j - 1] - tr;
						ai [k - 1] = ai [j - 1] - ti;
						ar [j - 1] = ar [j - 1] + tr;
						ai [j - 1] = ai [j - 1] + ti;
					}
					double w2r = ur;
					ur = w2r * wr - ui * wi;
					ui = w2r * wi + ui * wr;
				}
			}
		}
	}




}
