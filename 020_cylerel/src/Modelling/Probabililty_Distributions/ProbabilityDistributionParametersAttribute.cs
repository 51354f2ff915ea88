using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
    /// <summary>
    /// Custom attribute class to identify an object as the parameters of a probability distribution
    /// The attribute parameter is currently unused
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class)]
    public sealed class ProbabilityDistributionParametersAttribute : Attribute
    {
        /// <summary>
        /// Stored but not read. GetDistributionParametersList only checks for the attribute's
        /// presence.
        /// </summary>
        public readonly string m_name;
        public ProbabilityDistributionParametersAttribute(string name)
        {
            this.m_name = name;
        }
    }
}
