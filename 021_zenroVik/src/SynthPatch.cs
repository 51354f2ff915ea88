using System;

namespace zenroVik
{
    /// <summary>
    /// Marks a patch class as a synthesizer that the program registers under m_name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SynthPatch : Attribute
    {
        public readonly string m_name;
        public readonly int m_version;

        public SynthPatch(string name, int version)
        {
            m_name = name;
            m_version = version;
        }
    }
}
