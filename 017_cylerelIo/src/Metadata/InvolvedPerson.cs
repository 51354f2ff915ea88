/*
 * Holds two strings, an involvement and an involvee. Copying takes them from another instance by
 * reference, which is enough because strings cannot be changed in place.
 */
namespace cylerel.Io.Metadata
{
    public class InvolvedPerson
    {
        private string involvement_;
        private string involvee_;

        public InvolvedPerson(InvolvedPerson other)
        {
            op_Assign(other);
        }

        public InvolvedPerson()
        {
        }

        /// <summary>
        /// Returns this after copying. A null rhs throws.
        /// </summary>
        public InvolvedPerson op_Assign(InvolvedPerson rhs)
        {
            if ((object)this != (object)rhs)
            {
                involvement_ = rhs.involvement_;
                involvee_ = rhs.involvee_;
            }
            return this;
        }

        public string Involvement { get { return involvement_; } set { involvement_ = value; } }
        public string Involvee { get { return involvee_; } set { involvee_ = value; } }
    }
}
