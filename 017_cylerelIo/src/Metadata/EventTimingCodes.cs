/*
 * Keeps a timestamp format together with an ordered list of timing entries. The copy constructor
 * and op_Assign give a copy whose list and entries are new objects, so editing one side leaves the
 * other alone.
 */
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class EventTimingCodes
    {
        private TimeStampFormat format_;
        private List<EventTimingCode> timingCodes_;

        public EventTimingCodes(EventTimingCodes other)
        {
            // The list must exist before op_Assign runs, because op_Assign clears it and then adds
            // to it.
            timingCodes_ = new List<EventTimingCode>();
            op_Assign(other);
        }

        public EventTimingCodes()
        {
            timingCodes_ = new List<EventTimingCode>();
        }

        public EventTimingCodes op_Assign(EventTimingCodes rhs)
        {
            if ((object)this != (object)rhs)
            {
                format_ = rhs.format_;
                timingCodes_.Clear();
                foreach (EventTimingCode etc in rhs.timingCodes_)
                {
                    timingCodes_.Add(new EventTimingCode(etc));
                }
            }
            return this;
        }

        public TimeStampFormat Format { get { return format_; } set { format_ = value; } }
        public List<EventTimingCode> TimingCodes { get { return timingCodes_; } set { timingCodes_ = value; } }
    }
}
