/*
 * Builds window coefficient arrays for tapering sampled data and applies them to a signal. Each
 * generator allocates a float array of the requested length and fills it from a closed-form
 * expression, most of them dividing by length - 1 so that the first and last samples sit on the
 * window's two edges and the shape is symmetric. CreateWindow picks a generator from a WindowType
 * value and the count of extra parameters. ApplyWindow asks CreateWindow for a window as long as
 * the signal and multiplies the signal by it sample by sample. No state is kept between calls.
 */
using System;
using System.Diagnostics;

namespace cylerel.DSP
{
    /// <summary>
    /// Provides static creation methods for different windows.
    /// </summary>
    public class Window
    {
        #region Enums
        /// <summary>
        /// Supported window types
        /// </summary>
        public enum WindowType
        {
            /// <summary>
            /// Four of these members take a shape parameter (CosineTapered, Gaussian, Kaiser,
            /// Tukey), and CreateWindow supplies 0.5 for them when none is passed; Tukey and
            /// CosineTapered yield the same array, as do Parzen and Triangular.
            /// </summary>
            Bartlett,
            Blackman,
            BlackmanHarris,
            BlackmanNuttall,
            CosineTapered,
            FlatTop,
            Gaussian,
            HalfSine,
            HalfSineCubed,
            Hamming,
            Hanning,
            Kaiser,
            Lanczos,
            Nuttall,
            Parzen,
            Rectangular,
            Trapezoid,
            Triangular,
            Tukey,
            Welch
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The only constructor is private, so the class is used purely through its static members.
        /// </summary>
        private Window() { }
        #endregion
        #region static Creation Methods

        #region Bartlett window
        /// <summary>
        /// Create a Bartlett window.
        /// 
        /// wikipedia, Bartlett window: http://en.wikipedia.org/wiki/Bartlett_window
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Bartlett(uint length)
        {
            float[] window = new float[length];

            // The first halfLength samples rise as w * i and the rest fall as 2 - w * i; for
            // length 5, halfLength = 2 and w = 0.5, giving 0, 0.5, 1, 0.5, 0, and for length 4 it
            // gives 0, 0.667, 0.667, 0.
            uint halfLength = length / 2;
            float w = 2.0f / (length - 1);
            for (uint i = 0; i < halfLength; i++)
                window[i] = w * i;
            for (uint i = halfLength; i < length; i++)
                window[i] = 2.0f - (w * i);

            return window;
        }
        #endregion
        #region Blackman window
        /// <summary>
        /// Create a Blackman window. 
        /// 
        /// wikipedia, Window function : http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Blackman(uint length)
        {
            float[] window = new float[length];

            // With x running from 0 to 2π, the first and last samples are 0.42 - 0.5 + 0.08 = 0
            // and the centre (x = π) is 0.42 + 0.5 + 0.08 = 1; Math.Cos(x + x) is the second
            // harmonic cos 2x.
            double p = Math.PI * 2.0 / (length - 1);
            for (uint i = 0; i < length; i++)
            {
                double x = p * i;
                window[i] = 0.42f - (0.5f * (float)Math.Cos(x)) + (0.08f * (float)Math.Cos(x + x));
            }
            return window;
        }
        #endregion
        #region Blackman-Harris window
        /// <summary>
        /// Create a Blackman-Harris window. 
        /// 
        /// wikipedia, Window function: http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] BlackmanHarris(uint length)
        {
            float[] window = new float[length];

            // Four-term cosine sum over x = 2πi / (length - 1): the edges come out at 0.35875 -
            // 0.48829 + 0.14128 - 0.01168 = 0.00006 rather than exactly 0, and the centre sums to
            // 1.
            uint L = length - 1;
            for (uint i = 0; i < length; i++)
            {
                float x = (float)(2.0 * Math.PI * i / L);
                window[i] = (float)(0.35875
                            - 0.48829 * Math.Cos(x)
                            + 0.14128 * Math.Cos(x * 2.0)
                            - 0.01168 * Math.Cos(x * 3.0));
            }
            return window;
        }
        #endregion
        #region Blackman-Nuttall window
        /// <summary>
        /// Create a Blackman-Nuttall window. 
        /// 
        /// wikipedia, Window function: http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] BlackmanNuttall(uint length)
        {
            float[] window = new float[length];

            // Same four-term form as BlackmanHarris with other coefficients; the edges are
            // 0.0003628 and the centre is 1.
            uint L = length - 1;
            for (uint i = 0; i < length; i++)
            {
                float x = (float)(2.0 * Math.PI * i / L);
                window[i] = (float)(0.3635819
                            - 0.4891775 * Math.Cos(x)
                            + 0.1365995 * Math.Cos(x * 2.0)
                            - 0.0106411 * Math.Cos(x * 3.0));
            }
            return window;
        }
        #endregion
        #region Cosine tapered window
        /// <summary>
        /// Create a Cosine Tapered (also known as the Tukey) window. 
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] CosineTapered(uint length, float alpha)
        {
            float[] window = new float[length];

            // n is half of length - 1 using integer division, and p is how many samples at each
            // end are tapered. For length 9 and alpha 0.5, n = 4 and p = (uint)2.25 = 2.
            uint n = (length - 1) / 2;
            uint p = (uint)(alpha * length / 2);

            // Left 1/2 
            for (uint i = 0; i < p; i++)
            {
                // z runs from -1 at i = 0 toward 0, so 0.5 * (1 + cos(πz)) rises from 0; for
                // length 9 and alpha 0.5 the first two samples are 0 and 0.5.
                float z = (i - alpha * n) / (alpha * n);
                window[i] = 0.5f * (1 + (float)Math.Cos(Math.PI * z));
                // The right edge mirrors the left, so one loop fills both tapers.
                window[length - i - 1] = window[i];
            }
            // Everything between the two tapers is 1. With alpha = 0, p is 0, the taper loop never
            // runs and the window is all ones.
            for (uint i = p; i < length - p; i++)
                window[i] = 1.0f;

            return window;
        }
        #endregion
        #region Flat-top window
        /// <summary>
        /// Create a Flat-top window. 
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] FlatTop(uint length)
        {
            float[] window = new float[length];

            // The five coefficients are not scaled to a unit peak: the edges come out at 1 - 1.93
            // + 1.29 - 0.388 + 0.032 = 0.004 and the centre at 1 + 1.93 + 1.29 + 0.388 + 0.032 =
            // 4.64.
            uint L = length - 1;
            for (uint i = 0; i < length; i++)
            {
                float x = (float)(2.0 * Math.PI * i / L);
                window[i] = (float)( 1.0 - 1.93 
                                     * Math.Cos(x) 
                                     + 1.29 * Math.Cos(2.0 * x) 
                                     - 0.388 * Math.Cos(3.0 * x) 
                                     + 0.032 * Math.Cos(4.0 * x));
            }
            return window;
        }
        #endregion
        #region Gaussian window
        /// <summary>
        /// Create a Normalized General Gaussian window. 
        /// 
        /// wikipedia, Window function : http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Gaussian(uint length, float alpha)
        {
            float[] window = new float[length];

            // Fractional centre: for even lengths the peak lies between the two middle
            // samples, so the window is symmetric. Length 1 makes center 0 and
            // divides by zero.
            float center = (length - 1) / 2.0f;
            for (uint i = 0; i < length; i++)
            {
                // n runs from -1 at the first sample to +1 at the last, so both edges equal
                // exp(-alpha); with the default alpha 0.5 that is about 0.607, and the centre of
                // an odd-length window is exactly 1.
                float n = ((float)i - (float)center) / (float)center;
                window[i] = (float)Math.Exp(-alpha * n * n);
            }
            return window;
        }
        #endregion
        #region Half-Sine window
        /// <summary>
        /// Create a Half-Sine window. 
        /// 
        /// wikipedia, Window function : http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] HalfSine(uint length)
        {
            float[] window = new float[length];

            // Samples follow sin(πi / (length - 1)), going 0 at the start, 1 at the middle and
            // back to about 0 at the end.
            double w = Math.PI / (length - 1);
            for (uint i = 0; i < length; i++) window[i] = (float)Math.Sin(i * w);
            return window;
        }
        #endregion
        #region Half-Sine cubed window
        /// <summary>
        /// Create a Half-Sine Cubed window. 
        /// 
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] HalfSineCubed(uint length)
        {
            float[] window = new float[length];

            double w = Math.PI / (length - 1);
            for (uint i = 0; i < length; i++)
            {
                window[i] = (float)Math.Sin(i * w);
                // Multiplying the sine by its own square cubes it, so sin(π/4) = 0.7071 becomes
                // 0.3536 and the taper is steeper than HalfSine.
                window[i] *= window[i] * window[i];
            }
            return window;
        }
        #endregion
        #region Hamming window
        /// <summary>
        /// Create a Hamming window. 
        /// 
        /// wikipedia, Window function : http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Hamming(uint length)
        {
            float[] window = new float[length];

            // Raised cosine on a 0.08 pedestal: edges are 0.54 - 0.46 = 0.08 and the centre is 1.
            double p = (Math.PI * 2.0f) / (length - 1);
            for (uint i = 0; i < length; i++)
                window[i] = 0.54f - 0.46f * (float)Math.Cos(i * p);
            return window;
        }
        #endregion
        #region Hanning window
        /// <summary>
        /// Create a Hanning window. 
        /// 
        /// wikipedia, Window function : http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Hanning(uint length)
        {
            float[] window = new float[length];

            // Raised cosine without a pedestal: edges are 0 and the centre is 1.
            double p = (Math.PI * 2.0f) / (length - 1);
            for (uint i = 0; i < length; i++)
                window[i] = 0.5f * (1.0f - (float)Math.Cos(i * p));
            return window;
        }
        #endregion
        #region Kaiser window
        /// <summary>
        /// Create a Kaiser window. 
        /// 
        /// wikipedia, Window function : http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Kaiser(uint length, float alpha)
        {
            float[] window = new float[length];

            // These locals are reused by both series loops below: x counts the term index k, num
            // holds the current term (a^k / k!), and r holds the previous partial sum.
            float r = 0;
            float x = 0;
            float den = 1.0f;
            float num = 1.0f;
            float xi = 1.0f;
            float d = 1e-14f;
            float a = alpha / 2;
            // Sums the squares of (alpha/2)^k / k! into den, which is the zero-order modified
            // Bessel function I0(alpha). The loop ends once two successive partial sums differ by
            // no more than d, which also happens when the float sum stops changing. For alpha 0.5,
            // den ≈ 1 + 0.0625 + 0.00098 ≈ 1.0635.
            while ((xi < -d) || (xi > d))
            {
                x += 1;
                num *= a / x;
                den += num * num;
                xi = r - den;
                r = den;
            }
            // w is half of length - 1, so n below runs from -1 at the first sample to +1 at the
            // last.
            float w = (float)(length - 1) / 2;
            for (uint i = 0; i < length; i++)
            {
                float n = (i - w) / w;
                // The Bessel argument for this sample is alpha * sqrt(1 - n²): it equals alpha at
                // the centre and 0 at both edges. Every per-sample state variable is reset before
                // the same series runs again.
                a = alpha * (float)Math.Sqrt(1.0 - n * n);
                r = x = 0;
                float sum = 1.0f;
                xi = num = sum;
                a /= 2;
                while ((xi < -d) || (xi > d))
                {
                    x += 1;
                    num *= a / x;
                    sum += num * num;
                    xi = r - sum;
                    r = sum;
                }
                // Dividing by I0(alpha) makes the centre sample 1. The edges, where the series
                // sums to 1, become 1 / I0(alpha), about 0.940 for alpha 0.5.
                window[i] = sum / den;
            }
            return window;
        }
        #endregion
        #region Lanczos window
        /// <summary>
        /// Create a Lanczos window. 
        /// 
        /// wikipedia, Window function : http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Lanczos(uint length)
        {
            float[] window = new float[length];

            // m steps from -h to +h by 1, so n = πm / h runs from -π to π. For length 5 this gives
            // about 0, 0.637, 1, 0.637, 0.
            float h = ((float)length - 1) / 2;
            float m = -h;
            for (uint i = 0; i < length; i++)
            {
                float n = (float)( Math.PI * m / h);
                // sin(n)/n is 0/0 at the centre, so that sample is set to its limit of 1. Only odd
                // lengths hit m = 0 exactly; for even lengths m takes half-integer values.
                if (n == 0)
                    window[i] = 1;
                else
                    window[i] = (float)Math.Sin(n) / n;
                m++;
            }
            return window;
        }
        #endregion
        #region Nuttall window
        /// <summary>
        /// Create a Nuttall window. 
        /// 
        /// wikipedia, Window function: http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Nuttall(uint length)
        {
            float[] window = new float[length];

            uint L = length - 1;
            for (uint i = 0; i < length; i++)
            {
                float x = (float)(2.0 * Math.PI * i / L);
                window[i] = (float)(0.355768
                            - 0.487396 * Math.Cos(x)
                            + 0.144232 * Math.Cos(x * 2.0)
                            - 0.012604 * Math.Cos(x * 3.0));
            }
            return window;
        }
        #endregion
        #region Parzen window
        /// <summary>
        /// Create a Parzen window. 
        /// 
        /// wikipedia, Window function: http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Parzen(uint length)
        {
            // Returns exactly the array Triangular builds for the same length.
            return Triangular(length);
        }
        #endregion
        #region Rectangular window
        /// <summary>
        /// Create a Rectangular window. 
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Rectangular(uint length)
        {
            float[] window = new float[length];

            // All ones, so applying it leaves a signal unchanged.
            for (uint i = 0; i < length; i++)
                window[i] = 1.0f;
            return window;
        }
        #endregion
        #region Trapezoid window
        /// <summary>
        /// Create a Trapezoid window. 
        /// 
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Trapezoid(uint length)
        {
            float[] window = new float[length];

            // The first quarter ramps up, the middle half is 1, and the last quarter ramps down.
            // For length 9: quarterL = 2, threeQuarterL = 6 and w = 0.5, giving 0, 0.5, 1, 1, 1,
            // 1, 1, 0.5, 0.
            uint quarterL = length / 4;
            uint threeQuarterL = length * 3 / 4;

            float w = 4.0f / (length - 1);
            for (uint i = 0; i < quarterL; i++)
                window[i] = w * i;
            for (uint i = quarterL; i < threeQuarterL; i++)
                window[i] = 1.0f;
            for (uint i = threeQuarterL; i < length; i++)
                window[i] = 4.0f - (w * i);
            return window;
        }
        #endregion
        #region Triangular window
        /// <summary>
        /// Create a Triangular window. 
        /// 
        /// wikipedia, Window function: http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Triangular(uint length)
        {
            float[] window = new float[length];

            // Uses 1 - |(2i - (N - 1)) / (N + 1)|, so the edges are 2 / (N + 1) rather than 0. For
            // length 5 this gives 0.333, 0.667, 1, 0.667, 0.333. The subtraction is done in float,
            // so 2i - n1 can go negative.
            uint n1 = length - 1;
            uint n2 = length + 1;
            for (uint i = 0; i < length; i++)
                window[i] = 1.0f - Math.Abs((2.0f * i - n1) / n2);
            return window;
        }
        #endregion
        #region Tukey window
        /// <summary>
        /// Create a Tukey window (same as Cosine Tapered). 
        /// 
        /// wikipedia, Window function: http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Tukey(uint length, float alpha)
        {
            // Identical output to CosineTapered for the same length and alpha.
            return CosineTapered(length, alpha);
        }
        #endregion
        #region Welch window
        /// <summary>
        /// Create a Welch window. 
        /// 
        /// wikipedia, Window function : http://en.wikipedia.org/wiki/Window_function
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] Welch(uint length)
        {
            float[] window = new float[length];

            // Inverted parabola 1 - w², with w running from -1 to 1. For length 5 this gives 0,
            // 0.75, 1, 0.75, 0.
            uint n = length - 1;
            for (uint i = 0; i < length; i++)
            {
                float w = (2.0f * i - n) / n;
                window[i] = 1.0f - (w * w);
            }
            return window;
        }
        #endregion


        #region CreateWindow
        /// <summary>
        /// Master create window function.
        /// </summary>
        /// <param name="type">type of window</param>
        /// <param name="length">length of window (equal to length of data to be windowed)</param>
        /// <param name="parameters">optional parameter</param>
        /// <returns></returns>
        public static float[] CreateWindow(WindowType type, uint length, params float[] parameters)
        {
            // With no extra parameters every WindowType is handled; the four parametric types get
            // a fixed parameter of 0.5.
            if (parameters.Length == 0)
            {
                switch (type)
                {
                    case WindowType.Bartlett:
                        return Window.Bartlett(length);
                    case WindowType.Blackman:
                        return Window.Blackman(length);
                    case WindowType.BlackmanHarris:
                        return Window.BlackmanHarris(length);
                    case WindowType.BlackmanNuttall:
                        return Window.BlackmanNuttall(length);
                    case WindowType.FlatTop:
                        return Window.FlatTop(length);
                    case WindowType.HalfSine:
                        return Window.HalfSine(length);
                    case WindowType.HalfSineCubed:
                        return Window.HalfSineCubed(length);
                    case WindowType.Hamming:
                        return Window.Hamming(length);
                    case WindowType.Hanning:
                        return Window.Hanning(length);
                    case WindowType.Lanczos:
                        return Window.Lanczos(length);
                    case WindowType.Nuttall:
                        return Window.Nuttall(length);
                    case WindowType.Parzen:
                        return Window.Parzen(length);
                    case WindowType.Rectangular:
                        return Window.Rectangular(length);
                    case WindowType.Trapezoid:
                        return Window.Trapezoid(length);
                    case WindowType.Triangular:
                        return Window.Triangular(length);
                    case WindowType.Welch:
                        return Window.Welch(length);
                    // Default shape parameter used when the caller passes none.
                    case WindowType.CosineTapered:
                        return Window.CosineTapered(length, 0.5f);
                    case WindowType.Gaussian:
                        return Window.Gaussian(length, 0.5f);
                    case WindowType.Kaiser:
                        return Window.Kaiser(length, 0.5f);
                    case WindowType.Tukey:
                        return Window.Tukey(length, 0.5f);
                }
            }

            // With exactly one parameter, only the four parametric types return a window; every
            // other type leaves this switch and reaches the null return below.
            if (parameters.Length == 1)
            {
                switch (type)
                {
                    case WindowType.CosineTapered:
                        return Window.CosineTapered(length, parameters[0]);
                    case WindowType.Gaussian:
                        return Window.Gaussian(length, parameters[0]);
                    case WindowType.Kaiser:
                        return Window.Kaiser(length, parameters[0]);
                    case WindowType.Tukey:
                        return Window.Tukey(length, parameters[0]);
                    // Leaves the switch, so FlatTop with one parameter also ends at the null
                    // return.
                    case WindowType.FlatTop:
                        break;
                }
            }

            // Only reached when no window was returned: the assertion reports a parameter count
            // other than one in debug builds, and the method returns null.
            Debug.Assert(parameters.Length == 1, "DSP.Window.CreateWindow: illegal number of parameters (" + parameters.Length + ") for this type of window (" + type.ToString() + ").");
            return null;
        }
        #endregion

        #region ApplyWindow
        /// <summary>
        /// Apply window to the signal.
        /// </summary>
        /// <param name="signal">signal</param>
        /// <param name="type">window type</param>
        /// <param name="parameters">optional parameters</param>
        public static void ApplyWindow(float[] signal, WindowType type, params float[] parameters)
        {
            Debug.Assert(signal != null, "DSP.Window.ApplyWindow: signal is null.");
            Debug.Assert(signal.Length > 0, "DSP.Window.ApplyWindow: signal is empty.");

            // The window length is taken from the signal, so window and signal indices line up one
            // to one; any extra parameters are passed through unchanged.
            float[] window = CreateWindow(type, (uint)signal.Length, parameters);
            for (uint i = 0; i < signal.Length; i++)
            {
                // The caller's array is scaled in place, and no new array is returned.
                signal[i] *= window[i];
            }
        }
        #endregion

        #endregion
    }
}
