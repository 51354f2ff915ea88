/*
 * Holds terms-of-use text with its encoding and an int language value, and copies all three
 * through op_Assign, which the copy constructor also calls. The text is an immutable string, so
 * sharing it is a complete copy; the other two are assigned as they stand.
 */
namespace cylerel.Io.Metadata
{
    public class TermsOfUse
    {
        public TermsOfUse(TermsOfUse other)
        {
            op_Assign(other);
        }
        public TermsOfUse()
        {
        }
        /// <summary>
        /// Returns this, so assignments can be chained.
        /// </summary>
        public TermsOfUse op_Assign(TermsOfUse rhs)
        {
            if (this != rhs)
            {
                m_TextEncoding = rhs.m_TextEncoding;
                m_Language = rhs.m_Language;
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
        string m_Text;
    }
}
