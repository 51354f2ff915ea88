/*
 * Pairs a text encoding with a list of involved persons. Copies are deep, so a copy owns its own
 * list and its own InvolvedPerson objects.
 */
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class InvolvedPeopleList
    {
        private TextEncoding textEncoding_;
        private List<InvolvedPerson> involvedPeople_;

        public InvolvedPeopleList(InvolvedPeopleList other)
        {
            involvedPeople_ = new List<InvolvedPerson>();
            op_Assign(other);
        }

        public InvolvedPeopleList()
        {
            involvedPeople_ = new List<InvolvedPerson>();
        }

        public InvolvedPeopleList op_Assign(InvolvedPeopleList rhs)
        {
            // Skipping self-assignment matters here: Clear would otherwise empty the very list
            // being read, leaving nothing to copy.
            if ((object)this != (object)rhs)
            {
                textEncoding_ = rhs.textEncoding_;
                involvedPeople_.Clear();
                foreach (InvolvedPerson ip in rhs.involvedPeople_)
                {
                    involvedPeople_.Add(new InvolvedPerson(ip));
                }
            }
            return this;
        }

        public TextEncoding TextEncoding { get { return textEncoding_; } set { textEncoding_ = value; } }
        /// <summary>
        /// The setter stores the caller's list itself, not a copy.
        /// </summary>
        public List<InvolvedPerson> InvolvedPeople { get { return involvedPeople_; } set { involvedPeople_ = value; } }
    }
}
