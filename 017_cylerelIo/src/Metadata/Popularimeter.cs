/*
 * Holds a user string, a one-byte rating and a play count kept as raw bytes, and copies them
 * through op_Assign, which the copy constructor also calls. Rating takes any byte value from 0 to
 * 255, with no check here.
 */
namespace cylerel.Io.Metadata
{
    public class Popularimeter
    {
        public Popularimeter(Popularimeter other)
        {
            op_Assign(other);
        }
        public Popularimeter()
        {
        }
        /// <summary>
        /// Copies the string and rating, and clones the count bytes into a new array. A null
        /// Count stays null. Returns this.
        /// </summary>
        public Popularimeter op_Assign(Popularimeter rhs)
        {
            // The reference check also preserves Count, which is overwritten with a new array
            // before it is read as the copy source.
            if (this != rhs)
            {
                m_EmailToUser = rhs.m_EmailToUser;
                m_Rating = rhs.m_Rating;
                m_Count = rhs.m_Count == null ? null : new byte[rhs.m_Count.Length];
                rhs.m_Count?.CopyTo(m_Count, 0);
            }
            return this;
        }
        public string EmailToUser
        {
            get
            {
                return m_EmailToUser;
            }

            set
            {
                m_EmailToUser = value;
            }
        }
        public byte Rating
        {
            get
            {
                return m_Rating;
            }

            set
            {
                m_Rating = value;
            }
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
        string m_EmailToUser;
        byte m_Rating;
        byte[] m_Count;
    }
}
