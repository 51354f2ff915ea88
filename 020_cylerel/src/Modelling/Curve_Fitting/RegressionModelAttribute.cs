using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Marks a class as a curve model, so Helper.GetModelsList finds it.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class)]
    public sealed class RegressionModelAttribute : Attribute
    {
        public readonly string m_name;
        public RegressionModelAttribute(string name)
        {
            this.m_name = name;
        }
    }
}
