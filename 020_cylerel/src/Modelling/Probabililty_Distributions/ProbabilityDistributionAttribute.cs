using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
    /// <summary>
    /// Custom attribute class to identify an object as an probability distribution
    /// The attribute parameter is currently unused
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class)]
    public sealed class ProbabilityDistributionAttribute : Attribute
    {
        /// <summary>
        /// Stored but never read when distributions are discovered. Only the attribute's presence
        /// matters.
        /// </summary>
        public readonly string m_name;
        public ProbabilityDistributionAttribute(string name)
        {
            this.m_name = name;
        }
    }
}
