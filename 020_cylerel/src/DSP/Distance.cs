namespace cylerel.DSP
{
  /// <summary>
  /// Distance two-dimensional interface
  /// </summary>
  public interface IDistance2D
  {
    /// <summary>
    /// Distance between two points in the plane.
    /// </summary>
    float Calculate(float x1, float y1, float x2, float y2);
  }

  /// <summary>
  /// Distance another one-dimensional interface
  /// </summary>
  public interface IDistance
  {
    /// <summary>
    /// Distance between two scalar values.
    /// </summary>
    float Calculate(float a, float b);
  }

  /// <summary>
  /// Distance between two spectra as a whole.
  /// </summary>
  public interface ISpectralDistance
  {
    float Calculate(Spectrum spectrum1, Spectrum spectrum2);
  }
}
