namespace cylerel.Files
{
  /// <summary>
  /// Endianness
  /// </summary>
  public enum Endianness
  {
    /// <summary>
    /// Byte order of samples in a file.
    /// </summary>
    LittleEndian,
    BigEndian
  }
}
