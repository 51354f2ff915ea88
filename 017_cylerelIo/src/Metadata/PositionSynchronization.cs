/*
 * Pairs a TimeStampFormat with an int position and copies both by assignment in op_Assign, which
 * the copy constructor calls. Position is stored as given, with no unit conversion tied to Format.
 */
namespace cylerel.Io.Metadata
{
    public class PositionSynchronization
    {
        public PositionSynchronization(PositionSynchronization other)
        {
            op_Assign(other);
        }
        public PositionSynchronization()
        {
        }
        public PositionSynchronization op_Assign(PositionSynchronization rhs)
        {
            if (this != rhs)
            {
                m_Format = rhs.m_Format;
                m_Position = rhs.m_Position;
            }
            return this;
        }
        public TimeStampFormat Format
        {
            get
            {
                return m_Format;
            }

            set
            {
                m_Format = value;
            }
        }
        /// <summary>
        /// Signed int, so any value from int.MinValue to int.MaxValue is accepted without checking.
        /// </summary>
        public int Position
        {
            get
            {
                return m_Position;
            }

            set
            {
                m_Position = value;
            }
        }
        TimeStampFormat m_Format;
        int m_Position;
    }
}
