/*
 * Holds an embedded picture made of an encoding, a MIME type, a PictureType value, a description
 * and the image bytes, with copy support that gives the image its own array. The bytes are stored
 * in m_Image but exposed as Data, so the property and field names differ.
 */
namespace cylerel.Io.Metadata
{
    public class PictureId3v2
    {
        public PictureId3v2(PictureId3v2 other)
        {
            op_Assign(other);
        }
        public PictureId3v2()
        {
        }
        /// <summary>
        /// Copies the text fields and clones the image bytes into a new array, so neither instance
        /// can change the other's image. A null image stays null.
        /// Returns this.
        /// </summary>
        public PictureId3v2 op_Assign(PictureId3v2 rhs)
        {
            // The check guards the image: m_Image is replaced before rhs.m_Image is read by
            // CopyTo, so on self-assignment a 50,000-byte image would become 50,000 zero bytes.
            if (this != rhs)
            {
                m_TextEncoding = rhs.m_TextEncoding;
                m_MimeType = rhs.m_MimeType;
                m_Type = rhs.m_Type;
                m_Description = rhs.m_Description;
                m_Image = rhs.m_Image == null ? null : new byte[rhs.m_Image.Length];
                rhs.m_Image?.CopyTo(m_Image, 0);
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
        public PictureType Type
        {
            get
            {
                return m_Type;
            }

            set
            {
                m_Type = value;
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
        /// Get and set pass the array reference through, so only op_Assign and the copy constructor
        /// separate two instances' images.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return m_Image;
            }

            set
            {
                m_Image = value;
            }
        }
        TextEncoding m_TextEncoding;
        string m_MimeType;
        PictureType m_Type;
        string m_Description;
        byte[] m_Image;
    }
}
