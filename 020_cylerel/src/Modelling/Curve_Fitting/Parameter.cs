namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// A value that a curve model reads (observed) or that the fit solves for (regression),
    /// with the step used for its numeric derivative.
    /// </summary>
    [System.Serializable]
    public class Parameter
    {
        private double m_value;
        private DerivativeStepType m_derivativeStepType = DerivativeStepType.Relative;
        private double m_derivativeStepSize = 1.0E-6;

        public Parameter() { }

        public Parameter(double value)
        {
            m_value = value;
        }

        public double Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public DerivativeStepType DerivativeStepType
        {
            get { return m_derivativeStepType; }
            set { m_derivativeStepType = value; }
        }

        public double DerivativeStepSize
        {
            get { return m_derivativeStepSize; }
            set { m_derivativeStepSize = value; }
        }

        /// <summary>
        /// The step for the numeric derivative: the step size itself when absolute, else that
        /// share of the value (the size alone when the value is 0).
        /// </summary>
        public double DerivativeStep
        {
            get
            {
                if (m_derivativeStepType == DerivativeStepType.Absolute || m_value == 0)
                    return m_derivativeStepSize;
                return m_derivativeStepSize * System.Math.Abs(m_value);
            }
        }

        public static explicit operator double(Parameter p)
        {
            return p.m_value;
        }
    }
}
