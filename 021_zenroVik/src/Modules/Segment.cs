using System;


namespace zenroVik.Modules
{
    public class Segment
    {
        /// <summary>
        /// Enum to define the segment type
        /// </summary>
        public enum SegmentType : int
        {
            /// <summary>
            /// None is the default, so a Segment built with no arguments has type None, level 0 and
            /// duration 0.
            /// </summary>
            None = 0,
            Linear,
            Exponential,
            InverseExponential,
            HalfSine,
            InverseHalfSine,
            End
        }

        /// <summary>
        /// Level of the segment
        /// </summary>
        public float Level
        {
            get
            {
                return m_level;
            }
            set
            {
                m_level = value;
            }
        }

        /// <summary>
        /// Duration of the segment (in seconds)
        /// </summary>
        public float Duration
        {
            get
            {
                return m_duration;
            }
            set
            {
                m_duration = value;
            }
        }

        /// <summary>
        /// Type of the segment
        /// </summary>
        public SegmentType Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Segment()
        {
        }

        /// <summary>
        /// Constructor initializing the type, level and duration
        /// </summary>
        /// <param name="type"></param>
        /// <param name="level"></param>
        /// <param name="duration"></param>
        public Segment(SegmentType type, float level, float duration)
        {
            m_type = type;
            m_level = level;
            m_duration = duration;
        }

        /// <summary>
        /// String conversion
        /// </summary>
        public override string ToString()
        {
            // "N3" formats with three decimals and the current culture's group and decimal
            // separators, so the text varies by locale. For example, 1234.5 prints as "1,234.500"
            // under en-US.
            string ret = "type: " + m_type.ToString()
                      + " level: " + m_level.ToString("N3")
                      + " duration: " + m_duration.ToString("N3");
            return ret;
        }


        private float m_level;
        private float m_duration; // in seconds
        private SegmentType m_type;

    }
}
