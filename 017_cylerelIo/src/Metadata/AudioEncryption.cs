/*
 * Keeps an owner string, two 16-bit preview values and a raw byte block, and copies all of them
 * from another instance through op_Assign, which the copy constructor also calls. Only the byte
 * block gets new storage. The string is shared, which is harmless because strings are immutable.
 */
namespace cylerel.Io.Metadata
{
    public class AudioEncryption
    {
        public AudioEncryption(AudioEncryption other)
        {
            op_Assign(other);
        }
        public AudioEncryption()
        {
        }
        /// <summary>
        /// Copies the owner and preview values, and clones the data bytes into a new array so the
        /// copy owns them; a null Data stays null. Returns this.
        /// </summary>
        public AudioEncryption op_Assign(AudioEncryption rhs)
        {
            // Needed for correctness: m_Data is replaced before rhs.m_Data is read by CopyTo, so
            // on self-assignment the bytes would turn into zeros of the same length.
            if (this != rhs)
            {
                m_OwnerIdentifier = rhs.m_OwnerIdentifier;
                m_PreviewStart = rhs.m_PreviewStart;
                m_PreviewLength = rhs.m_PreviewLength;
                m_Data = rhs.m_Data == null ? null : new byte[rhs.m_Data.Length];
                rhs.m_Data?.CopyTo(m_Data, 0);
            }
            return this;
        }
        public string OwnerIdentifier
        {
            get
            {
                return m_OwnerIdentifier;
            }

            set
            {
                m_OwnerIdentifier = value;
            }
        }
        public short PreviewStart
        {
            get
            {
                return m_PreviewStart;
            }

            set
            {
                m_PreviewStart = value;
            }
        }
        public short PreviewLength
        {
            get
            {
                return m_PreviewLength;
            }

            set
            {
                m_PreviewLength = value;
            }
        }
        /// <summary>
        /// Get and set pass the array reference itself, so bytes set here stay shared with the
        /// caller; only op_Assign makes a separate array.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return m_Data;
            }

            set
            {
                m_Data = value;
            }
        }
        string m_OwnerIdentifier;
        short m_PreviewStart;
        short m_PreviewLength;
        byte[] m_Data;
    }
}
