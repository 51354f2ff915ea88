/*
 * Holds a text encoding with a description and a URL string, and copies them from another instance
 * through op_Assign.
 */
namespace cylerel.Io.Metadata
{
    public class UserUrlLink
    {
        private TextEncoding textEncoding_;
        private string description_;
        private string url_;

        public UserUrlLink(UserUrlLink other)
        {
            op_Assign(other);
        }

        public UserUrlLink()
        {
        }

        /// <summary>
        /// Skips the copy when rhs is this object; otherwise it overwrites all three fields and
        /// returns this. A null rhs throws.
        /// </summary>
        public UserUrlLink op_Assign(UserUrlLink rhs)
        {
            if ((object)this != (object)rhs)
            {
                textEncoding_ = rhs.textEncoding_;
                description_ = rhs.description_;
                url_ = rhs.url_;
            }
            return this;
        }

        public TextEncoding TextEncoding { get { return textEncoding_; } set { textEncoding_ = value; } }
        public string Description { get { return description_; } set { description_ = value; } }
        public string Url { get { return url_; } set { url_ = value; } }
    }
}
