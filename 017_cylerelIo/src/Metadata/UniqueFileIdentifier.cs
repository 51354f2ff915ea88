using System;
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    /// <summary>
    /// Holds an owner string and a byte payload; copying gives this instance its own array, so
    /// later edits to one copy's bytes do not show in the other.
    /// </summary>
    public class UniqueFileIdentifier
    {
        private string ownerIdentifier_;
        public byte[] Data;

        public UniqueFileIdentifier(UniqueFileIdentifier other)
        {
            op_Assign(other);
        }

        public UniqueFileIdentifier()
        {
        }

        /// <summary>
        /// Throws if rhs is null; a null Data stays null. Self-assignment is skipped, so the array
        /// is never replaced by a copy of itself.
        /// </summary>
        public UniqueFileIdentifier op_Assign(UniqueFileIdentifier rhs)
        {
            if ((object)this != (object)rhs)
            {
                ownerIdentifier_ = rhs.ownerIdentifier_;
                Data = rhs.Data == null ? null : new byte[rhs.Data.Length];
                rhs.Data?.CopyTo(Data, 0);
            }
            return this;
        }
        public string OwnerIdentifier { get { return ownerIdentifier_; } set { ownerIdentifier_ = value; } }
    }
}
