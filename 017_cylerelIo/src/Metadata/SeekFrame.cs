/*
 * Wraps one int, the minimum offset to the next tag, with a copy constructor and op_Assign. Unlike
 * the other types here, the constructor copies the field itself instead of calling op_Assign.
 */
namespace cylerel.Io.Metadata
{
    public class SeekFrame
    {
        public SeekFrame(SeekFrame other)
        {
            if (this != other)
            {
                m_MinOffsetToNextTag = other.m_MinOffsetToNextTag;
            }
        }
        public SeekFrame()
        {
        }
        public SeekFrame op_Assign(SeekFrame rhs)
        {
            if (this != rhs)
            {
                m_MinOffsetToNextTag = rhs.m_MinOffsetToNextTag;
            }
            return this;
        }
        public int MinOffsetToNextTag
        {
            get
            {
                return m_MinOffsetToNextTag;
            }

            set
            {
                m_MinOffsetToNextTag = value;
            }
        }
        int m_MinOffsetToNextTag;
    }
}
