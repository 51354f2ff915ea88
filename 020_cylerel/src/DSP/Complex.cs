/*
 * Holds a complex value as two mutable floats, with the arithmetic operators, conjugate, modulus
 * and principal square root built on them.
 */
using System;

namespace cylerel.DSP
{
    /// <summary>
    /// A single-precision complex number with writable parts, for the FFT buffers and the LPC
    /// root finder.
    /// </summary>
    public struct Complex
    {
        public float Re;
        public float Im;

        public Complex(float re, float im)
        {
            Re = re;
            Im = im;
        }

        public float GetModulus()
        {
            // The squares are summed in double, so parts near the float limit do not overflow
            // before the root is taken.
            return (float)Math.Sqrt((double)Re * Re + (double)Im * Im);
        }

        public Complex GetConjugate()
        {
            return new Complex(Re, -Im);
        }

        /// <summary>
        /// The principal square root (non-negative real part).
        /// </summary>
        public Complex GetSquareRoot()
        {
            double m = GetModulus();
            double re = Math.Sqrt((m + Re) / 2);
            // Max(0, ...) keeps rounding from making the radicand slightly negative. For example,
            // -4 gives modulus 4, real part 0 and imaginary part 2.
            double im = Math.Sqrt(Math.Max(0, (m - Re) / 2));
            // The imaginary part takes the sign of Im, which keeps the root in the same half-plane
            // as the input.
            return new Complex((float)re, (float)(Im < 0 ? -im : im));
        }

        public static Complex operator -(Complex a)
        {
            return new Complex(-a.Re, -a.Im);
        }

        public static Complex operator +(Complex a, Complex b)
        {
            return new Complex(a.Re + b.Re, a.Im + b.Im);
        }

        public static Complex operator -(Complex a, Complex b)
        {
            return new Complex(a.Re - b.Re, a.Im - b.Im);
        }

        public static Complex operator *(Complex a, Complex b)
        {
            return new Complex(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re);
        }

        public static Complex operator *(float s, Complex a)
        {
            return new Complex(s * a.Re, s * a.Im);
        }

        public static Complex operator /(Complex a, Complex b)
        {
            // Multiplies by the conjugate of b over its squared modulus; a zero b makes d zero,
            // and the float division then gives infinities or NaN.
            float d = b.Re * b.Re + b.Im * b.Im;
            return new Complex((a.Re * b.Re + a.Im * b.Im) / d, (a.Im * b.Re - a.Re * b.Im) / d);
        }
    }
}
