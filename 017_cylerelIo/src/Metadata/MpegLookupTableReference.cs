/*
 * Holds a pair of unsigned deviations, one in bytes and one in milliseconds. These objects are the
 * elements of MpegLookupTable.References.
 */
namespace cylerel.Io.Metadata
{
    public class MpegLookupTableReference
    {
        private uint deviationInBytes_;
        private uint deviationInMilliseconds_;

        public MpegLookupTableReference(MpegLookupTableReference other)
        {
            op_Assign(other);
        }

        public MpegLookupTableReference()
        {
        }

        /// <summary>
        /// Copies both values and returns this. MpegLookupTable copies share these objects, so a
        /// change made here shows through every table that holds the same entry.
        /// </summary>
        public MpegLookupTableReference op_Assign(MpegLookupTableReference rhs)
        {
            if ((object)this != (object)rhs)
            {
                deviationInBytes_ = rhs.deviationInBytes_;
                deviationInMilliseconds_ = rhs.deviationInMilliseconds_;
            }
            return this;
        }

        public uint DeviationInBytes { get { return deviationInBytes_; } set { deviationInBytes_ = value; } }
        public uint DeviationInMilliseconds { get { return deviationInMilliseconds_; } set { deviationInMilliseconds_ = value; } }
    }
}
