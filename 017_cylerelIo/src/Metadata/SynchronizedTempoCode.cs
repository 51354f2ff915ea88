/*
 * Keeps a timestamp format with a raw byte array. Copying gives the copy its own array, so byte
 * edits on one side do not reach the other.
 */
using System;
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class SynchronizedTempoCode
    {
        private TimeStampFormat format_;
        private byte[] data_;

        public SynchronizedTempoCode(SynchronizedTempoCode other)
        {
            op_Assign(other);
        }

        public SynchronizedTempoCode()
        {
        }

        public SynchronizedTempoCode op_Assign(SynchronizedTempoCode rhs)
        {
            if ((object)this != (object)rhs)
            {
                format_ = rhs.format_;
                // rhs.Data must not be null. The default constructor leaves it null, and copying
                // such an object throws.
                data_ = new byte[rhs.data_.Length];
                rhs.data_.CopyTo(data_, 0);
            }
            return this;
        }

        public TimeStampFormat Format { get { return format_; } set { format_ = value; } }
        public byte[] Data { get { return data_; } set { data_ = value; } }
    }
}
