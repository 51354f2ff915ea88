/*
 * Attribute placed on properties to carry a parameter's metadata: name, group and subgroup, unit,
 * type, default, minimum and maximum, optional value names and an optional user object. All of
 * these are stored in readonly public fields.
 */
using System;

namespace zenroVik
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PatchParameter : Attribute
    {
        public readonly string m_name;
        public readonly string m_group;
        public readonly string m_subGroup;
        public readonly string m_unit;
        public readonly ParameterType m_type;
        public readonly float m_defValue;
        public readonly float m_minValue;
        public readonly float m_maxValue;
        public readonly string[] m_valueNames;
        public readonly object m_object;

        public PatchParameter(string name, string group, string subGroup, string unit, ParameterType type, float def, float min, float max, string[] valueNames, object userObject)
        {
            m_name = name;
            m_group = group;
            m_subGroup = subGroup;
            m_unit = unit;
            m_type = type;
            m_defValue = def;
            m_minValue = min;
            m_maxValue = max;
            m_valueNames = valueNames;
            m_object = userObject;
        }

        /// <summary>
        /// Convenience form that takes the value names as params, so they can be listed inline, and
        /// passes null for the user object.
        /// </summary>
        public PatchParameter(string name, string group, string subGroup, string unit, ParameterType type, float def, float min, float max, params string[] valueNames)
            : this(name, group, subGroup, unit, type, def, min, max, valueNames, null)
        {
        }
    }
}
