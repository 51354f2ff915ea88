/*
 * Holds an int frame identifier, a URL string and an extra byte block, with copy support that
 * gives the byte block its own storage. FrameIdentifier is a plain int here, and nothing in this
 * code converts it to or from text.
 */
namespace cylerel.Io.Metadata
{
    public class LinkedInformation
    {
        public LinkedInformation(LinkedInformation other)
        {
            op_Assign(other);
        }
        public LinkedInformation()
        {
        }
        /// <summary>
        /// Copies the identifier and URL, and clones the byte array into a new one. A null
        /// array stays null. Returns this.
        /// </summary>
        public LinkedInformation op_Assign(LinkedInformation rhs)
        {
            // The reference check also protects the bytes: m_IdAndAdditionalData is replaced
            // before it is read as the copy source, which on self-assignment would zero them.
            if (this != rhs)
            {
                m_FrameIdentifier = rhs.m_FrameIdentifier;
                m_Url = rhs.m_Url;
                m_IdAndAdditionalData = rhs.m_IdAndAdditionalData == null ? null : new byte[rhs.m_IdAndAdditionalData.Length];
                rhs.m_IdAndAdditionalData?.CopyTo(m_IdAndAdditionalData, 0);
            }
            return this;
        }
        public int FrameIdentifier
        {
            get
            {
                return m_FrameIdentifier;
            }

            set
            {
                m_FrameIdentifier = value;
            }
        }
        public string Url
        {
            get
            {
                return m_Url;
            }

            set
            {
                m_Url = value;
            }
        }
        /// <summary>
        /// Neither get nor set clones; the caller and this instance share the array.
        /// </summary>
        public byte[] IdAndAdditionalData
        {
            get
            {
                return m_IdAndAdditionalData;
            }

            set
            {
                m_IdAndAdditionalData = value;
            }
        }
        int m_FrameIdentifier;
        string m_Url;
        byte[] m_IdAndAdditionalData;
    }
}
