/*
 * Holds one channel's settings: a ChannelType, a 16-bit adjustment, a bit count for the peak value
 * and the peak bytes, with copy support that clones the peak array.
 */
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class VolumeAdjustmentChannel
    {
        public VolumeAdjustmentChannel(VolumeAdjustmentChannel other)
        {
            op_Assign(other);
        }
        public VolumeAdjustmentChannel()
        {
        }
        public VolumeAdjustmentChannel op_Assign(VolumeAdjustmentChannel rhs)
        {
            if (this != rhs)
            {
                m_ChannelType = rhs.m_ChannelType;
                m_Adjustment = rhs.m_Adjustment;
                m_NumBitsInPeak = rhs.m_NumBitsInPeak;
                // rhs.Peak must be non-null here, since its Length is read directly; an empty
                // array copies as a new empty array.
                Peak = new byte[rhs.Peak.Length];
                rhs.Peak.CopyTo(Peak, 0);
            }
            return this;
        }
        public ChannelType ChannelType
        {
            get
            {
                return m_ChannelType;
            }

            set
            {
                m_ChannelType = value;
            }
        }
        public short Adjustment
        {
            get
            {
                return m_Adjustment;
            }

            set
            {
                m_Adjustment = value;
            }
        }
        /// <summary>
        /// NumBitsInPeak is stored apart from Peak and is not checked against Peak.Length; both are
        /// copied as given.
        /// </summary>
        public byte NumBitsInPeak
        {
            get
            {
                return m_NumBitsInPeak;
            }

            set
            {
                m_NumBitsInPeak = value;
            }
        }
        public byte[] Peak
        {
            get
            {
                return m_Peak;
            }

            set
            {
                m_Peak = value;
            }
        }
        ChannelType m_ChannelType;
        short m_Adjustment;
        byte m_NumBitsInPeak;
        byte[] m_Peak;
    }
}
