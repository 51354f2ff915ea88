/*
 * Holds a text encoding with a description and a value string, copied from another instance field
 * by field.
 */
namespace cylerel.Io.Metadata
{
    public class UserTextField
    {
        private TextEncoding textEncoding_;
        private string description_;
        private string value_;

        public UserTextField(UserTextField other)
        {
            op_Assign(other);
        }

        public UserTextField()
        {
        }

        /// <summary>
        /// Returns this so that assignments can be chained. The strings are shared with rhs, but
        /// they cannot change, so the copy stays independent. A null rhs throws.
        /// </summary>
        public UserTextField op_Assign(UserTextField rhs)
        {
            if ((object)this != (object)rhs)
            {
                textEncoding_ = rhs.textEncoding_;
                description_ = rhs.description_;
                value_ = rhs.value_;
            }
            return this;
        }

        public TextEncoding TextEncoding { get { return textEncoding_; } set { textEncoding_ = value; } }
        public string Description { get { return description_; } set { description_ = value; } }
        public string Value { get { return value_; } set { value_ = value; } }
    }
}
