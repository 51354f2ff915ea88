/*
 * Pairs an owner string and a one-byte method symbol with an opaque data block. It copies them
 * between instances through op_Assign, which the copy constructor calls so that both paths clone
 * the data the same way.
 */
namespace cylerel.Io.Metadata
{
    public class EncryptionMethodRegistration
    {
        public EncryptionMethodRegistration(EncryptionMethodRegistration other)
        {
            op_Assign(other);
        }
        public EncryptionMethodRegistration()
        {
        }
        /// <summary>
        /// Copies the owner and symbol, and clones the data bytes into a new array. A null
        /// array stays null. Returns this; assigning an instance to
        /// itself changes nothing.
        /// </summary>
        public EncryptionMethodRegistration op_Assign(EncryptionMethodRegistration rhs)
        {
            // Besides saving work, the check keeps the data: m_EncryptionData is replaced by a new
            // zero-filled array before the source is read, so self-assignment without it would
            // copy zeros onto zeros.
            if (this != rhs)
            {
                m_OwnerIdentifier = rhs.m_OwnerIdentifier;
                m_MethodSymbol = rhs.m_MethodSymbol;
                m_EncryptionData = rhs.m_EncryptionData == null ? null : new byte[rhs.m_EncryptionData.Length];
                rhs.m_EncryptionData?.CopyTo(m_EncryptionData, 0);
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
        public byte MethodSymbol
        {
            get
            {
                return m_MethodSymbol;
            }

            set
            {
                m_MethodSymbol = value;
            }
        }
        /// <summary>
        /// Get and set share the array reference; only op_Assign produces a separate copy.
        /// </summary>
        public byte[] EncryptionData
        {
            get
            {
                return m_EncryptionData;
            }

            set
            {
                m_EncryptionData = value;
            }
        }
        string m_OwnerIdentifier;
        byte m_MethodSymbol;
        byte[] m_EncryptionData;
    }
}
