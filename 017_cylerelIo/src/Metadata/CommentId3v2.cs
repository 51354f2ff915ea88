/*
 * Holds a text comment made of an encoding, an int language value, a descriptor string and the
 * text itself, and copies them between instances through op_Assign, which the copy constructor
 * calls.
 */
namespace cylerel.Io.Metadata
{
    public class CommentId3v2
    {
        public CommentId3v2(CommentId3v2 other)
        {
            op_Assign(other);
        }
        public CommentId3v2()
        {
        }
        /// <summary>
        /// Plain field assignment is a full copy of the strings because they are immutable;
        /// TextEncoding and Language are assigned as they stand. The reference check skips
        /// self-assignment, and the method returns this for chaining.
        /// </summary>
        public CommentId3v2 op_Assign(CommentId3v2 rhs)
        {
            if (this != rhs)
            {
                m_TextEncoding = rhs.m_TextEncoding;
                m_Language = rhs.m_Language;
                m_Descriptor = rhs.m_Descriptor;
                m_Text = rhs.m_Text;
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
        public int Language
        {
            get
            {
                return m_Language;
            }

            set
            {
                m_Language = value;
            }
        }
        public string Descriptor
        {
            get
            {
                return m_Descriptor;
            }

            set
            {
                m_Descriptor = value;
            }
        }
        public string Text
        {
            get
            {
                return m_Text;
            }

            set
            {
                m_Text = value;
            }
        }
        TextEncoding m_TextEncoding;
        int m_Language;
        string m_Descriptor;
        string m_Text;
    }
}
