/*
 * Holds commercial details: price, validity and contact strings, a ReceivedAs value, a seller
 * name, a description, a MIME type and logo bytes. A copy constructor and op_Assign do the same
 * copy. Every field is plain storage with no validation; Price and ValidUntil are kept as strings,
 * so no number or date parsing happens here.
 */
namespace cylerel.Io.Metadata
{
    public class Commercial
    {
        public Commercial(Commercial other)
        {
            // Delegates to op_Assign so both copy paths clone Logo the same way; other must not be
            // null, since op_Assign reads its fields directly.
            op_Assign(other);
        }
        public Commercial()
        {
        }
        /// <summary>
        /// Copies the strings and the ReceivedAs value, then clones the logo bytes into a new array
        /// so the logo is not shared; a null logo (no logo) stays null. Returns this.
        /// </summary>
        public Commercial op_Assign(Commercial rhs)
        {
            // Required, not just an optimisation: m_Logo is replaced before rhs.m_Logo is read for
            // the copy, so on self-assignment the logo would become a zero-filled array of the
            // same length.
            if (this != rhs)
            {
                m_TextEncoding = rhs.m_TextEncoding;
                m_Price = rhs.m_Price;
                m_ValidUntil = rhs.m_ValidUntil;
                m_ContactUrl = rhs.m_ContactUrl;
                m_ReceivedAs = rhs.m_ReceivedAs;
                m_SellerName = rhs.m_SellerName;
                m_Description = rhs.m_Description;
                m_MimeType = rhs.m_MimeType;
                // Sizes the new array from the source, e.g. a 2,048-byte logo gets a new
                // 2,048-byte array that CopyTo then fills.
                m_Logo = rhs.m_Logo == null ? null : new byte[rhs.m_Logo.Length];
                rhs.m_Logo?.CopyTo(m_Logo, 0);
            }
            return this;
        }
        public TextEncoding TextEncoding
        {
            get
            {
                return m_TextEncoding;
            }

            set
            {
                m_TextEncoding = value;
            }
        }
        public string Price
        {
            get
            {
                return m_Price;
            }

            set
            {
                m_Price = value;
            }
        }
        public string ValidUntil
        {
            get
            {
                return m_ValidUntil;
            }

            set
            {
                m_ValidUntil = value;
            }
        }
        public string ContactUrl
        {
            get
            {
                return m_ContactUrl;
            }

            set
            {
                m_ContactUrl = value;
            }
        }
        public ReceivedAs ReceivedAs
        {
            get
            {
                return m_ReceivedAs;
            }

            set
            {
                m_ReceivedAs = value;
            }
        }
        public string SellerName
        {
            get
            {
                return m_SellerName;
            }

            set
            {
                m_SellerName = value;
            }
        }
        public string Description
        {
            get
            {
                return m_Description;
            }

            set
            {
                m_Description = value;
            }
        }
        public string MimeType
        {
            get
            {
                return m_MimeType;
            }

            set
            {
                m_MimeType = value;
            }
        }
        /// <summary>
        /// Unlike op_Assign, the accessors share the array: bytes set here are not cloned, and the
        /// getter exposes the stored array for in-place change.
        /// </summary>
        public byte[] Logo
        {
            get
            {
                return m_Logo;
            }

            set
            {
                m_Logo = value;
            }
        }
        TextEncoding m_TextEncoding;
        string m_Price;
        string m_ValidUntil;
        string m_ContactUrl;
        ReceivedAs m_ReceivedAs;
        string m_SellerName;
        string m_Description;
        string m_MimeType;
        byte[] m_Logo;
    }
}
