/*
 * Pairs a one-byte group symbol with signature bytes and copies both through op_Assign, which the
 * copy constructor calls, so each copy has its own signature array.
 */
namespace cylerel.Io.Metadata
{
    public class SignatureFrame
    {
        public SignatureFrame(SignatureFrame other)
        {
            op_Assign(other);
        }
        public SignatureFrame()
        {
        }
        /// <summary>
        /// Clones the signature bytes into a new array, so the copy owns them. A null array
        /// stays null. Returns this.
        /// </summary>
        public SignatureFrame op_Assign(SignatureFrame rhs)
        {
            // The check keeps the signature on self-assignment: m_Signature is replaced by a new
            // zero-filled array before it is read as the CopyTo source.
            if (this != rhs)
            {
                m_GroupSymbol = rhs.m_GroupSymbol;
                m_Signature = rhs.m_Signature == null ? null : new byte[rhs.m_Signature.Length];
                rhs.m_Signature?.CopyTo(m_Signature, 0);
            }
            return this;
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
        /// <summary>
        /// No clone here; the array is shared with the caller.
        /// </summary>
        public byte[] Signature
        {
            get
            {
                return m_Signature;
            }

            set
            {
                m_Signature = value;
            }
        }
        byte m_GroupSymbol;
        byte[] m_Signature;
    }
}
