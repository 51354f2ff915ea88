/*
 * Holds ten reverb settings, two 16-bit left and right values and eight byte-sized bounce,
 * feedback and premix values, with copy support. Every field is a value type, so the plain
 * assignments in op_Assign give a fully independent copy, and the reference check only saves work.
 * Each setter stores its value as given; byte settings are limited to 0 to 255 by their type and
 * the two short settings to -32,768 to 32,767.
 */
namespace cylerel.Io.Metadata
{
    public class Reverb
    {
        /// <summary>
        /// Delegates to op_Assign so the ten-field list lives in one place; other must not be null.
        /// </summary>
        public Reverb(Reverb other)
        {
            op_Assign(other);
        }
        public Reverb()
        {
        }
        /// <summary>
        /// Copies all ten fields. A field added to the class must also be added here, or copies
        /// made by this method or the copy constructor will keep its default.
        /// </summary>
        public Reverb op_Assign(Reverb rhs)
        {
            if (this != rhs)
            {
                m_Left = rhs.m_Left;
                m_Right = rhs.m_Right;
                m_BouncesLeft = rhs.m_BouncesLeft;
                m_BouncesRight = rhs.m_BouncesRight;
                // The four feedback fields are paired by direction (left-to-left, left-to-right,
                // right-to-right, right-to-left), and each source field goes to the field with the
                // same name, so none are swapped.
                m_BouncesFeedbackLeftToLeft = rhs.m_BouncesFeedbackLeftToLeft;
                m_BouncesFeedbackLeftToRight = rhs.m_BouncesFeedbackLeftToRight;
                m_BouncesFeedbackRightToRight = rhs.m_BouncesFeedbackRightToRight;
                m_BouncesFeedbackRightToLeft = rhs.m_BouncesFeedbackRightToLeft;
                // The premix values cross channels in both directions and are copied as a pair,
                // like the feedback values.
                m_PremixLeftToRight = rhs.m_PremixLeftToRight;
                m_PremixRightToLeft = rhs.m_PremixRightToLeft;
            }
            return this;
        }
        public short Left
        {
            get
            {
                return m_Left;
            }

            set
            {
                m_Left = value;
            }
        }
        public short Right
        {
            get
            {
                return m_Right;
            }

            set
            {
                m_Right = value;
            }
        }
        public byte BouncesLeft
        {
            get
            {
                return m_BouncesLeft;
            }

            set
            {
                m_BouncesLeft = value;
            }
        }
        public byte BouncesRight
        {
            get
            {
                return m_BouncesRight;
            }

            set
            {
                m_BouncesRight = value;
            }
        }
        public byte BouncesFeedbackLeftToLeft
        {
            get
            {
                return m_BouncesFeedbackLeftToLeft;
            }

            set
            {
                m_BouncesFeedbackLeftToLeft = value;
            }
        }
        public byte BouncesFeedbackLeftToRight
        {
            get
            {
                return m_BouncesFeedbackLeftToRight;
            }

            set
            {
                m_BouncesFeedbackLeftToRight = value;
            }
        }
        public byte BouncesFeedbackRightToRight
        {
            get
            {
                return m_BouncesFeedbackRightToRight;
            }

            set
            {
                m_BouncesFeedbackRightToRight = value;
            }
        }
        public byte BouncesFeedbackRightToLeft
        {
            get
            {
                return m_BouncesFeedbackRightToLeft;
            }

            set
            {
                m_BouncesFeedbackRightToLeft = value;
            }
        }
        public byte PremixLeftToRight
        {
            get
            {
                return m_PremixLeftToRight;
            }

            set
            {
                m_PremixLeftToRight = value;
            }
        }
        public byte PremixRightToLeft
        {
            get
            {
                return m_PremixRightToLeft;
            }

            set
            {
                m_PremixRightToLeft = value;
            }
        }
        short m_Left;
        short m_Right;
        byte m_BouncesLeft;
        byte m_BouncesRight;
        byte m_BouncesFeedbackLeftToLeft;
        byte m_BouncesFeedbackLeftToRight;
        byte m_BouncesFeedbackRightToRight;
        byte m_BouncesFeedbackRightToLeft;
        byte m_PremixLeftToRight;
        byte m_PremixRightToLeft;
    }
}
