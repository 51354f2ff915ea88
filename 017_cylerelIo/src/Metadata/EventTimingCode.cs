/*
 * Holds one timing entry, made of a type and an integer timestamp. The copy constructor and
 * op_Assign both copy it field by field.
 */
using System;

namespace cylerel.Io.Metadata
{
    public class EventTimingCode
    {
        private EventTimingCodeType type_;
        private int timestamp_;

        public EventTimingCode(EventTimingCode other)
        {
            op_Assign(other);
        }

        public EventTimingCode()
        {
        }

        /// <summary>
        /// Copies both fields from rhs and returns this so that calls can be chained. A null rhs
        /// throws.
        /// </summary>
        public EventTimingCode op_Assign(EventTimingCode rhs)
        {
            if ((object)this != (object)rhs)
            {
                type_ = rhs.type_;
                timestamp_ = rhs.timestamp_;
            }
            return this;
        }

        public EventTimingCodeType Type { get { return type_; } set { type_ = value; } }
        public int Timestamp { get { return timestamp_; } set { timestamp_ = value; } }
    }
}
