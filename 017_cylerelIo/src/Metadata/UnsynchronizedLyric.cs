/*
 * Holds a text encoding, an integer language value, a descriptor and the lyric text. The copy
 * constructor and op_Assign copy all four fields from another instance.
 */
namespace cylerel.Io.Metadata
{
    public class UnsynchronizedLyric
    {
        private TextEncoding textEncoding_;
        private int language_;
        private string descriptor_;
        private string text_;

        public UnsynchronizedLyric(UnsynchronizedLyric other)
        {
            op_Assign(other);
        }

        public UnsynchronizedLyric()
        {
        }

        /// <summary>
        /// Every field is a value or an immutable string, so copying them one by one leaves the
        /// copy fully independent of rhs. A null rhs throws.
        /// </summary>
        public UnsynchronizedLyric op_Assign(UnsynchronizedLyric rhs)
        {
            if ((object)this != (object)rhs)
            {
                textEncoding_ = rhs.textEncoding_;
                language_ = rhs.language_;
                descriptor_ = rhs.descriptor_;
                text_ = rhs.text_;
            }
            return this;
        }

        public TextEncoding TextEncoding { get { return textEncoding_; } set { textEncoding_ = value; } }
        public int Language { get { return language_; } set { language_ = value; } }
        public string Descriptor { get { return descriptor_; } set { descriptor_ = value; } }
        public string Text { get { return text_; } set { text_ = value; } }
    }
}
