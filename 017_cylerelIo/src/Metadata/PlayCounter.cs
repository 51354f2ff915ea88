/*
 * Stores a play count as a raw byte array, with no numeric conversion here, and copies it between
 * instances by cloning the bytes.
 */
namespace cylerel.Io.Metadata
{
    public class PlayCounter
    {
        public PlayCounter(PlayCounter other)
        {
            op_Assign(other);
        }
        public PlayCounter()
        {
        }
        /// <summary>
        /// Clones the count bytes into a new array. A null Count stays null.
        /// </summary>
        public PlayCounter op_Assign(PlayCounter rhs)
        {
            // Needed to keep the count: m_Count is replaced before it is copied from, so
            // self-assignment without the check would zero it.
            if (this != rhs)
            {
                m_Count = rhs.m_Count == null ? null : new byte[rhs.m_Count.Length];
                rhs.m_Count?.CopyTo(m_Count, 0);
            }
            return this;
        }
        public byte[] Count
        {
            get
            {
                return m_Count;
            }

            set
            {
                m_Count = value;
            }
        }
        byte[] m_Count;
    }
}
