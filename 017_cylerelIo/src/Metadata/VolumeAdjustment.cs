/*
 * Holds an identification string and a list of VolumeAdjustmentChannel entries, and copies them
 * through op_Assign. op_Assign builds a new channel object for each source entry, so the copy's
 * channels can be changed without touching the source.
 */
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class VolumeAdjustment
    {
        public VolumeAdjustment(VolumeAdjustment other)
        {
            op_Assign(other);
        }
        public VolumeAdjustment()
        {
        }
        public VolumeAdjustment op_Assign(VolumeAdjustment rhs)
        {
            if (this != rhs)
            {
                m_Identification = rhs.m_Identification;
                // Clears the existing list in place; e.g. copying two channels into an instance
                // that had five leaves exactly two.
                Channels.Clear();
                foreach (var channel in rhs.Channels)
                    Channels.Add(new VolumeAdjustmentChannel(channel));
            }
            return this;
        }
        public string Identification
        {
            get
            {
                return m_Identification;
            }

            set
            {
                m_Identification = value;
            }
        }
        public List<VolumeAdjustmentChannel> Channels
        {
            get
            {
                return m_Channels;
            }

            set
            {
                m_Channels = value;
            }
        }
        List<VolumeAdjustmentChannel> m_Channels = new List<VolumeAdjustmentChannel>();
        string m_Identification;
    }
}
