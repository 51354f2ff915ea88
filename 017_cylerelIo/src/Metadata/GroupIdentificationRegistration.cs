/*
 * Keeps an owner string, a one-byte group symbol and an opaque group-dependent byte block, and
 * copies them between instances through op_Assign, the same routine the copy constructor uses.
 */
namespace cylerel.Io.Metadata
{
    public class GroupIdentificationRegistration
    {
        public GroupIdentificationRegistration(GroupIdentificationRegistration other)
        {
            op_Assign(other);
        }
        public GroupIdentificationRegistration()
        {
        }
        /// <summary>
        /// Copies the owner and symbol, and clones the data bytes into a new array. A null
        /// array stays null. Returns this; assigning an instance to
        /// itself changes nothing.
        /// </summary>
        public GroupIdentificationRegistration op_Assign(GroupIdentificationRegistration rhs)
        {
            // The self check matters beyond speed: m_GroupDependentData is assigned a new array
            // before rhs.m_GroupDependentData is copied from, so on the same instance the bytes
            // would end up as zeros.
            if (this != rhs)
            {
                m_OwnerIdentifier = rhs.m_OwnerIdentifier;
                m_GroupSymbol = rhs.m_GroupSymbol;
                // The new array matches the source length, e.g. 16 source bytes give a separate
                // 16-byte array; an empty source gives an empty array, not null.
                m_GroupDependentData = rhs.m_GroupDependentData == null ? null : new byte[rhs.m_GroupDependentData.Length];
                rhs.m_GroupDependentData?.CopyTo(m_GroupDependentData, 0);
            }
            return this;
        }
        public string OwnerIdentifier
        {
            get
            {
                return m_OwnerIdentifier;
            }

            set
            {
                m_OwnerIdentifier = value;
            }
        }
        public byte GroupSymbol
        {
            get
            {
                return m_GroupSymbol;
            }

            set
            {
                m_GroupSymbol = value;
            }
        }
        public byte[] GroupDependentData
        {
            get
            {
                return m_GroupDependentData;
            }

            set
            {
                m_GroupDependentData = value;
            }
        }
        string m_OwnerIdentifier;
        byte m_GroupSymbol;
        byte[] m_GroupDependentData;
    }
}
