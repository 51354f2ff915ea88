/*
 * Tags a category property as a sound. GetSounds uses Name both as the resource and dictionary key
 * and as the sound's name, and passes Order into the sound.
 */
using System;

namespace Norvevik.Data
{
    /// <summary>
    /// Sound属性を表します。NorvevikCategoryを継承したクラスのMangoSoundプロパティに指定します。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NorvevikSoundAttribute:Attribute
    {
        private string m_categoryName;
        public string CategoryName { get { return m_categoryName; } }

        private string m_name;
        public string Name { get { return m_name; } }

        private int m_order;
        public int Order { get { return m_order; } }

        public NorvevikSoundAttribute(string categoryName, string name, int order)
        {
            m_categoryName = categoryName;
            m_name = name;
            m_order = order;
        }
    }
}
