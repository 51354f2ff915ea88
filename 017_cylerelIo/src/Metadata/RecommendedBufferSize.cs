/*
 * Holds an int buffer size, a one-byte flag and an int offset, all value fields, so op_Assign and
 * the copy constructor give a fully independent copy by plain assignment. No ranges are checked:
 * negative sizes or offsets are stored as given, and Flag is kept as a whole byte rather than
 * split into bits.
 */
namespace cylerel.Io.Metadata
{
    public class RecommendedBufferSize
    {
        public RecommendedBufferSize(RecommendedBufferSize other)
        {
            op_Assign(other);
        }
        public RecommendedBufferSize()
        {
        }
        public RecommendedBufferSize op_Assign(RecommendedBufferSize rhs)
        {
            if (this != rhs)
            {
                m_BufferSize = rhs.m_BufferSize;
                m_Flag = rhs.m_Flag;
                m_Offset = rhs.m_Offset;
            }
            return this;
        }
        public int BufferSize
        {
            get
            {
                return m_BufferSize;
            }

            set
            {
                m_BufferSize = value;
            }
        }
        public byte Flag
        {
            get
            {
                return m_Flag;
            }

            set
            {
                m_Flag = value;
            }
        }
        public int Offset
        {
            get
            {
                return m_Offset;
            }

            set
            {
                m_Offset = value;
            }
        }
        int m_BufferSize;
        byte m_Flag;
        int m_Offset;
    }
}
