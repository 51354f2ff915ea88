/*
 * Implements a second-order IIR filter with seven response shapes. UpdateBiquadCoefficients
 * recomputes the five coefficients from type, Q, corner frequency and peak gain whenever a setter
 * changes them. Process runs the filter one sample at a time and keeps two state values between
 * calls, so each instance serves one signal stream.
 */
using System;

namespace zenroVik.Modules {
  public class Biquad {
    // #region Public interface

    /// <summary>
    /// Describes the biquad type.
    /// </summary>
    public enum Type : int {
      Lowpass = 0,
      Highpass,
      Bandpass,
      Notch,
      Peak,
      Lowshelf,
      Highshelf,
    }
    /// <summary>
    /// Type of the filter.
    /// </summary>
    public Type BiquadType {
      // Recomputes only when the type actually changes; z1 and z2 are kept, so switching type
      // mid-stream continues from the old state.
      set {
        if (m_type != value) {
          m_type = value;
          UpdateBiquadCoefficients();
        }
      }
      get {
        return m_type;
      }
    }
    /// <summary>
    /// Quality factor.
    /// </summary>
    public double Q {
      set {
        if (m_Q != value) {
          m_Q = value;
          UpdateBiquadCoefficients();
        }
      }
      get {
        return m_Q;
      }
    }
    /// <summary>
    /// Corner frequency.
    /// </summary>
    public double Fc {
      set {
        // Fc is a fraction of the sample rate, not Hz: coefficients use tan(pi * Fc), so 0.25
        // means a quarter of the sample rate, and values must stay below 0.5, where the tangent
        // grows without bound.
        if (m_Fc != value) {
          m_Fc = value;
          UpdateBiquadCoefficients();
        }
      }
      get {
        return m_Fc;
      }
    }
    /// <summary>
    /// Peak gain in dB.
    /// </summary>
    public double PeakGain {
      // Unlike the other setters, this one always recomputes, even when the value is unchanged.
      set {
        m_peakGain = value;
        UpdateBiquadCoefficients();
      }
      get {
        return m_peakGain;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Biquad"/> class.
    /// </summary>
    public Biquad() {
      m_type = Type.Lowpass;
      m_a0 = 1;
      m_a1 = m_a2 = m_b1 = m_b2 = 0;
      m_Fc = 0.5;
      m_Q = 0.707;
      m_peakGain = 0.0;
      m_z1 = m_z2 = 0;
      UpdateBiquadCoefficients();
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Biquad"/> class.
    /// </summary>
    /// <param name="type">Type of the filter.</param>
    /// <param name="Fc">Corner frequency.</param>
    /// <param name="Q">Quality factor.</param>
    /// <param name="peakGain">Peak gain.</param>
    public Biquad(Type type, double Fc, double Q, double peakGain) {
      m_type = type;
      m_Q = Q;
      m_Fc = Fc;
      m_peakGain = peakGain;
      UpdateBiquadCoefficients();
      m_z1 = m_z2 = 0;
    }
    /// <summary>
    /// Processes the specified input.
    /// </summary>
    /// <param name="input">The input.</param>
    /// <returns>The output signal.</returns>
    public float Process(float input) {
      // Transposed direct form II: the output is a0 times the input plus the first state value,
      // and then both state values are updated from the same input and output. The a coefficients
      // act on the input and the b coefficients act on the output with a minus sign.
      double output = input * m_a0 + m_z1;
      m_z1 = input * m_a1 + m_z2 - m_b1 * output;
      m_z2 = input * m_a2 - m_b2 * output;
      return (float)output;
    }
    // #endregion
    // #region Private, inner
    private Type m_type;
    private double m_a0;
    private double m_a1;
    private double m_a2;
    private double m_b1;
    private double m_b2;
    private double m_Fc;
    private double m_Q;
    private double m_peakGain;
    private double m_z1;
    private double m_z2;
    // #endregion

    // #region Private methods
    /// <summary>
    /// Updates the biquad coefficients.
    /// </summary>
    private void UpdateBiquadCoefficients() {
      double norm;
      // V converts the gain magnitude from dB to a linear amplitude; for example, 6 dB gives about
      // 1.995. Taking the absolute value keeps V at 1 or above, and the cut branches below swap
      // where V appears instead.
      double V = Math.Pow(10, Math.Abs(m_peakGain) / 20.0);
      // K is the bilinear-transform frequency term; with Fc = 0.25, K = tan(pi/4) = 1.
      double K = Math.Tan(Math.PI * m_Fc);
      // A type value outside the listed cases matches no branch and leaves the previous
      // coefficients in place.
      switch (this.m_type) {
        case Type.Lowpass:
          // Worked example with Fc = 0.25 and Q = 0.707: K = 1 and norm = 1/(2 + 1.414) ≈ 0.2929,
          // giving a0 ≈ 0.2929, a1 ≈ 0.5858, a2 ≈ 0.2929, b1 = 0 and b2 ≈ 0.1716. The a
          // coefficients sum to 1 + b1 + b2, so DC passes at unity gain.
          norm = 1 / (1 + K / m_Q + K * K);
          m_a0 = K * K * norm;
          m_a1 = 2 * m_a0;
          m_a2 = m_a0;
          m_b1 = 2 * (K * K - 1) * norm;
          m_b2 = (1 - K / m_Q + K * K) * norm;
          break;

        case Type.Highpass:
          norm = 1 / (1 + K / m_Q + K * K);
          m_a0 = 1 * norm;
          m_a1 = -2 * m_a0;
          m_a2 = m_a0;
          m_b1 = 2 * (K * K - 1) * norm;
          m_b2 = (1 - K / m_Q + K * K) * norm;
          break;

        case Type.Bandpass:
          norm = 1 / (1 + K / m_Q + K * K);
          m_a0 = K / m_Q * norm;
          m_a1 = 0;
          m_a2 = -m_a0;
          m_b1 = 2 * (K * K - 1) * norm;
          m_b2 = (1 - K / m_Q + K * K) * norm;
          break;

        // The notch numerator and denominator share the same middle term, so b1 is a copy of a1.
        case Type.Notch:
          norm = 1 / (1 + K / m_Q + K * K);
          m_a0 = (1 + K * K) * norm;
          m_a1 = 2 * (K * K - 1) * norm;
          m_a2 = m_a0;
          m_b1 = m_a1;
          m_b2 = (1 - K / m_Q + K * K) * norm;
          break;

        case Type.Peak:
          // Boost and cut use mirrored formulas: boost puts V in the numerator and cut puts the
          // same V in the denominator. A -6 dB cut is therefore the exact inverse of a +6 dB
          // boost.
          if (m_peakGain >= 0) {    // boost
            norm = 1 / (1 + 1 / m_Q * K + K * K);
            m_a0 = (1 + V / m_Q * K + K * K) * norm;
            m_a1 = 2 * (K * K - 1) * norm;
            m_a2 = (1 - V / m_Q * K + K * K) * norm;
            m_b1 = m_a1;
            m_b2 = (1 - 1 / m_Q * K + K * K) * norm;
          }
          else {    // cut
            norm = 1 / (1 + V / m_Q * K + K * K);
            m_a0 = (1 + 1 / m_Q * K + K * K) * norm;
            m_a1 = 2 * (K * K - 1) * norm;
            m_a2 = (1 - 1 / m_Q * K + K * K) * norm;
            m_b1 = m_a1;
            m_b2 = (1 - V / m_Q * K + K * K) * norm;
          }
          break;

        // Shelf filters use a fixed sqrt(2) in place of Q, so the Q property has no effect on
        // Lowshelf or Highshelf.
        case Type.Lowshelf:
          if (m_peakGain >= 0) {    // boost
            norm = 1 / (1 + Math.Sqrt(2) * K + K * K);
            m_a0 = (1 + Math.Sqrt(2 * V) * K + V * K * K) * norm;
            m_a1 = 2 * (V * K * K - 1) * norm;
            m_a2 = (1 - Math.Sqrt(2 * V) * K + V * K * K) * norm;
            m_b1 = 2 * (K * K - 1) * norm;
            m_b2 = (1 - Math.Sqrt(2) * K + K * K) * norm;
          }
          else {    // cut
            norm = 1 / (1 + Math.Sqrt(2 * V) * K + V * K * K);
            m_a0 = (1 + Math.Sqrt(2) * K + K * K) * norm;
            m_a1 = 2 * (K * K - 1) * norm;
            m_a2 = (1 - Math.Sqrt(2) * K + K * K) * norm;
            m_b1 = 2 * (V * K * K - 1) * norm;
            m_b2 = (1 - Math.Sqrt(2 * V) * K + V * K * K) * norm;
          }
          break;

        case Type.Highshelf:
          if (m_peakGain >= 0) {    // boost
            norm = 1 / (1 + Math.Sqrt(2) * K + K * K);
            m_a0 = (V + Math.Sqrt(2 * V) * K + K * K) * norm;
            m_a1 = 2 * (K * K - V) * norm;
            m_a2 = (V - Math.Sqrt(2 * V) * K + K * K) * norm;
            m_b1 = 2 * (K * K - 1) * norm;
            m_b2 = (1 - Math.Sqrt(2) * K + K * K) * norm;
          }
          else {    // cut
            norm = 1 / (V + Math.Sqrt(2 * V) * K + K * K);
            m_a0 = (1 + Math.Sqrt(2) * K + K * K) * norm;
            m_a1 = 2 * (K * K - 1) * norm;
            m_a2 = (1 - Math.Sqrt(2) * K + K * K) * norm;
            m_b1 = 2 * (K * K - V) * norm;
            m_b2 = (V - Math.Sqrt(2 * V) * K + K * K) * norm;
          }
          break;
      }
    }
    // #endregion
  }
}
