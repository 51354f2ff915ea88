/*
 * Holds ownership details as an encoding plus price, purchase date and seller strings, with a copy
 * constructor and op_Assign that share one routine. PricePaid and PurchaseDate are kept as free
 * strings, so no format check or parsing happens here.
 */
namespace cylerel.Io.Metadata
{
    public class Ownership
    {
        public Ownership(Ownership other)
        {
            op_Assign(other);
        }
        public Ownership()
        {
        }
        /// <summary>
        /// Plain field assignment is a full copy because the strings are immutable; the reference
        /// check skips self-assignment, and the method returns this for chaining.
        /// </summary>
        public Ownership op_Assign(Ownership rhs)
        {
            if (this != rhs)
            {
                m_TextEncoding = rhs.m_TextEncoding;
                m_PricePaid = rhs.m_PricePaid;
                m_PurchaseDate = rhs.m_PurchaseDate;
                m_Seller = rhs.m_Seller;
            }
            return this;
        }
        public TextEncoding TextEncoding
        {
            get
            {
                return m_TextEncoding;
            }

            set
            {
                m_TextEncoding = value;
            }
        }
        public string PricePaid
        {
            get
            {
                return m_PricePaid;
            }

            set
            {
                m_PricePaid = value;
            }
        }
        public string PurchaseDate
        {
            get
            {
                return m_PurchaseDate;
            }

            set
            {
                m_PurchaseDate = value;
            }
        }
        public string Seller
        {
            get
            {
                return m_Seller;
            }

            set
            {
                m_Seller = value;
            }
        }
        TextEncoding m_TextEncoding;
        string m_PricePaid;
        string m_PurchaseDate;
        string m_Seller;
    }
}
