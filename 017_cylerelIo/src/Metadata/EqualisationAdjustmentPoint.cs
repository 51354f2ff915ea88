/*
 * Holds a 16-bit frequency and a 16-bit adjustment for one equalisation point. Both are value
 * fields, so op_Assign and the copy constructor produce a fully independent copy, which
 * Equalisation relies on when it clones its point list.
 */
namespace cylerel.Io.Metadata
{
    public class EqualisationAdjustmentPoint
    {
        public EqualisationAdjustmentPoint(EqualisationAdjustmentPoint other)
        {
            op_Assign(other);
        }
        public EqualisationAdjustmentPoint()
        {
        }
        /// <summary>
        /// Returns this so assignments can be chained.
        /// </summary>
        public EqualisationAdjustmentPoint op_Assign(EqualisationAdjustmentPoint rhs)
        {
            if (this != rhs)
            {
                m_Frequency = rhs.m_Frequency;
                m_Adjustment = rhs.m_Adjustment;
            }
            return this;
        }
        public short Frequency
        {
            get
            {
                return m_Frequency;
            }

            set
            {
                m_Frequency = value;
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
        short m_Frequency;
        short m_Adjustment;
    }
}
