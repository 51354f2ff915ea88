/*
 * Holds the five images that a category or sound shows, plus an order number.
 * NorvevikCategory.GetImages and NorvevikSound fill the slots after calling the first constructor.
 * Any slot can stay null, because a failed load returns null and NorvevikSound never sets Dark.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norvevik.Data
{
    /// <summary>
    /// MangoのGUIで表示される画像を表します。
    /// </summary>
    public class NorvevikImages
    {
        private Image m_normal;
        private Image m_hover;
        private Image m_select;
        private Image m_dark;
        private Image m_illust;
        private int m_order;

        public Image Normal
        {
            get { return m_normal; }
            set { m_normal = value; }
        }

        public Image Hover
        {
            get { return m_hover; }
            set { m_hover = value; }
        }

        public Image Select
        {
            get { return m_select; } 
            set { m_select = value; }
        }

        public Image Dark
        {
            get { return m_dark; }
            set { m_dark = value; }
        }

        public Image Illust
        {
            get { return m_illust; }
            set { m_illust = value; }
        }

        public int Order
        {
            get { return m_order; }
            set { m_order = value; }
        }

        /// <summary>
        /// Starts with every image null, and the order defaults to 0.
        /// </summary>
        public NorvevikImages(int order = 0)
        {
            m_normal = null;
            m_hover = null;
            m_select = null;
            m_dark = null;
            m_illust = null;
            m_order = order;
        }

        /// <summary>
        /// Stores the given image references directly.
        /// </summary>
        public NorvevikImages(Image normal, Image hover, Image select, Image dark, Image illust,int order)
        {
            m_normal = normal;
            m_hover = hover;
            m_select = select;
            m_dark = dark;
            m_illust = illust;
            m_order = order;
        }
    }
}
