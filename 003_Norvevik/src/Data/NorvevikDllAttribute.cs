/*
 * Defines a module-level attribute that only carries a name string, set in the constructor and
 * read back through Name.
 */
using System;

namespace Norvevik.Data
{
    /// <summary>
    /// Mango拡張Dllの指定に使用します。
    /// </summary>
    [AttributeUsage(AttributeTargets.Module)]
    public class NorvevikDllAttribute : Attribute
    {
        private string m_name;
        public string Name { get { return m_name; } }

        public NorvevikDllAttribute(string name)
        {
            m_name = name;
        }
    }
}
