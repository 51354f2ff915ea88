namespace cylerel.Io.Metadata
{
  // RiffChunk
  //
  // Represents an abstraction of one 4 byte data with the respective length as next 4 byte. The length specifies
  // the length of the subsequent data areas.

  class RiffChunk
  {
    /// <summary>
    /// Position of the chunk within the RIFF stream.
    /// </summary>
    private long m_offset;
    private int  m_length;

    /// <summary>
    /// Only stores the values; neither offset nor length is checked.
    /// </summary>
    public RiffChunk(long offset, int length)
    {
      m_offset = offset;
      m_length = length;
    }

    //
    // Offset
    //
    // Provides the chunk's offset as contained in the RIFF file
    //
    public long Offset
    {
      get
      {
        return m_offset;
      }
    }

    //
    // Length
    //
    // Provides the chunk's length (minus the length of the "4 byte data") as in contained within the RIFF file
    //
    public int Length
    {
      // Length as stored in the chunk, not including the leading 8 bytes.
      get
      {
        return m_length;
      }
    }

  }
}
