/*
 * Holds an embedded object made of an encoding, a MIME type, a file name, a description and raw
 * data bytes, copied from another instance through op_Assign, which the copy constructor calls.
 * The copy shares the strings, which are immutable, and gives Data its own array, so later edits
 * to one instance's bytes do not reach the other.
 */
namespace cylerel.Io.Metadata
{
    public class EncapsulatedObject
    {
        public EncapsulatedObject(EncapsulatedObject other)
        {
            op_Assign(other);
        }
        public EncapsulatedObject()
        {
        }
        /// <summary>
        /// Copies the strings and clones the data bytes into a new array, so the copy owns its own
        /// bytes; a null Data stays null. Returns this; assigning an
        /// instance to itself changes nothing.
        /// </summary>
        public EncapsulatedObject op_Assign(EncapsulatedObject rhs)
        {
            // The check is what keeps self-assignment intact: m_Data is swapped for a new array
            // before rhs.m_Data is copied, which on the same instance would leave only zeros.
            if (this != rhs)
            {
                m_TextEncoding = rhs.m_TextEncoding;
                m_MimeType = rhs.m_MimeType;
                m_Filename = rhs.m_Filename;
                m_Description = rhs.m_Description;
                m_Data = rhs.m_Data == null ? null : new byte[rhs.m_Data.Length];
                rhs.m_Data?.CopyTo(m_Data, 0);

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
        public string Filename
        {
            get
            {
                return m_Filename;
            }

            set
            {
                m_Filename = value;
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
        /// <summary>
        /// The accessors pass the array by reference with no clone, so a caller that sets Data and
        /// then edits its array changes this instance.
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
        TextEncoding m_TextEncoding;
        string m_MimeType;
        string m_Filename;
        string m_Description;
        byte[] m_Data;
    }
}
