/*
 * Carries a single is-set flag, with a copy constructor and an op_Assign method that copy the flag
 * from another instance.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace cylerel.Io.Metadata
{
    public class Settable
    {
        bool isSet;

        public Settable(Settable other)
        {
            // Reference comparison skips copying from itself, and a null other throws when its
            // isSet is read.
            if (this != other)
            {
                this.isSet = other.isSet;
            }
        }
        public Settable()
        {
            isSet = false;
        }

        [SpecialName]
        public Settable op_Assign(Settable rhs)
        {
            if (this != rhs)
            {
                this.isSet = rhs.isSet;
            }
            return this;
        }


        public bool IsSet
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return isSet; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.isSet = value; }
        }

    }
}
