/*
 * Holds the spacing between reference points in frames, bytes and milliseconds, the bit widths for
 * two deviations, and an array of reference entries. Copying makes a new array of the same length
 * but fills it with the same MpegLookupTableReference objects, so the two tables share their
 * entries.
 */
using System;
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class MpegLookupTable
    {
        private ushort mpegFramesBetweenReference_;
        private uint bytesBetweenReference_;
        private uint millisecondsBetweenReference_;
        private byte bitsForByteDeviation_;
        private byte bitsForMillisecondDeviation_;
        private MpegLookupTableReference[] references_;

        public MpegLookupTable(MpegLookupTable other)
        {
            op_Assign(other);
        }

        public MpegLookupTable()
        {
        }

        public MpegLookupTable op_Assign(MpegLookupTable rhs)
        {
            if ((object)this != (object)rhs)
            {
                mpegFramesBetweenReference_ = rhs.mpegFramesBetweenReference_;
                bytesBetweenReference_ = rhs.bytesBetweenReference_;
                millisecondsBetweenReference_ = rhs.millisecondsBetweenReference_;
                bitsForByteDeviation_ = rhs.bitsForByteDeviation_;
                bitsForMillisecondDeviation_ = rhs.bitsForMillisecondDeviation_;
                // rhs.References must not be null. A table built with the default constructor has
                // no array, and copying it throws.
                references_ = new MpegLookupTableReference[rhs.references_.Length];
                // CopyTo copies the element references, not the objects. Changing an entry's
                // deviation through the copy therefore also changes it in the source, while
                // replacing a whole array slot does not.
                rhs.references_.CopyTo(references_, 0);
            }
            return this;
        }

        public ushort MpegFramesBetweenReference { get { return mpegFramesBetweenReference_; } set { mpegFramesBetweenReference_ = value; } }
        public uint BytesBetweenReference { get { return bytesBetweenReference_; } set { bytesBetweenReference_ = value; } }
        public uint MillisecondsBetweenReference { get { return millisecondsBetweenReference_; } set { millisecondsBetweenReference_ = value; } }
        public byte BitsForByteDeviation { get { return bitsForByteDeviation_; } set { bitsForByteDeviation_ = value; } }
        public byte BitsForMillisecondDeviation { get { return bitsForMillisecondDeviation_; } set { bitsForMillisecondDeviation_ = value; } }
        public MpegLookupTableReference[] References { get { return references_; } set { references_ = value; } }
    }
}
