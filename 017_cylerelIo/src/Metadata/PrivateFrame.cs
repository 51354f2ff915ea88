/*
 * Holds an owner string and an opaque private byte block, and copies them through op_Assign, which
 * the copy constructor uses, so the copy has its own array.
 */
namespace cylerel.Io.Metadata
{
    public class PrivateFrame
    {
        public PrivateFrame(PrivateFrame other)
        {
            op_Assign(other);
        }
        public PrivateFrame()
        {
        }
        /// <summary>
        /// Clones the private bytes into a new array, so the copy owns them. A null array
        /// stays null. Returns this.
        /// </summary>
        public PrivateFrame op_Assign(PrivateFrame rhs)
        {
            // Without this check, self-assignment would lose the data: m_PrivateData is swapped
            // for a zero-filled array before the copy source is read.
            if (this != rhs)
            {
                m_OwnerIdentifier = rhs.m_OwnerIdentifier;
                m_PrivateData = rhs.m_PrivateData == null ? null : new byte[rhs.m_PrivateData.Length];
                rhs.m_PrivateData?.CopyTo(m_PrivateData, 0);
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
        /// <summary>
        /// Shares the array on both get and set.
        /// </summary>
        public byte[] PrivateData
        {
            get
            {
                return m_PrivateData;
            }

            set
            {
                m_PrivateData = value;
            }
        }
        string m_OwnerIdentifier;
        byte[] m_PrivateData;
    }
}
