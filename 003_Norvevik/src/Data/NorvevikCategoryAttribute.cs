using System;
using Norvevik.Helper;

namespace Norvevik.Data
{
    /// <summary>
    /// カテゴリー属性を表します。NorvevikCategoryを継承したクラスに指定します。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NorvevikCategoryAttribute:Attribute
    {
        /// <summary>
        /// カテゴリーの名前を返します。
        /// </summary>
        private string m_name;
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// メニューにおける並び順を返します。
        /// </summary>
        private int m_order;
        public int Order
        {
            get { return m_order; }
        }

        /// <summary>
        /// カテゴリーのバージョンを返します。
        /// </summary>
        private Version m_version;
        public Version Version
        {
            get { return m_version; }
        }

        /// <summary>
        /// The major and minor numbers form the category Version. Order sets the position in the
        /// menu.
        /// </summary>
        public NorvevikCategoryAttribute(string name, int order, int majorNum, int minorNum)
        {
            m_name = name;
            m_order = order;
            m_version = new Version(majorNum, minorNum);
        }

        /// <summary>
        /// A category that gives no version is taken to be made for this version of the program.
        /// </summary>
        public NorvevikCategoryAttribute(string name, int order)
            : this(name, order, StaticHelpers.CurrentMajorNumber, StaticHelpers.CurrentMinorNumber)
        {
        }
    }
}
