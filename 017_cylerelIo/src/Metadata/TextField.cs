/*
 * Holds a text encoding and a list of strings. Copying fills this object's own list with the
 * strings of rhs.
 */
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class TextField
    {
        private TextEncoding textEncoding_;
        private List<string> information_;

        public TextField(TextField other)
        {
            // The list is created before op_Assign because op_Assign clears it and appends to it.
            information_ = new List<string>();
            op_Assign(other);
        }

        public TextField()
        {
            information_ = new List<string>();
        }

        public TextField op_Assign(TextField rhs)
        {
            if ((object)this != (object)rhs)
            {
                textEncoding_ = rhs.textEncoding_;
                // Clearing first makes assignment replace the old contents; without it, the
                // strings of rhs would be appended to the old ones.
                information_.Clear();
                foreach (string s in rhs.information_)
                {
                    information_.Add(s);
                }
            }
            return this;
        }

        public TextEncoding TextEncoding { get { return textEncoding_; } set { textEncoding_ = value; } }
        public List<string> Information { get { return information_; } set { information_ = value; } }
    }
}
