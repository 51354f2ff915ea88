using System;

using cylerel.Modelling;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Models the data as y = a*e^(b*x).
    /// 
    /// References:
    /// <list type="i">
    /// <item>http://zunzun.com/FitFunctions/Exponential.htm</item>
    /// </list>
    /// </summary>
    [System.Serializable]
    [RegressionModel("Exponential Model")]
    public class ExponentialModel : Regression
    {
        
        #region Public methods

        /// <summary>
        /// Creates a new ExponentialModel object.
        /// </summary>
        public ExponentialModel()
            : base()
        {
            this.CurveType = CurveType.Exponential;
            m_numObservedParameters = 1;
            m_numRegressionParameters = 2;

            m_regressionFunction = new RegressionFunctionDelegate(delegate()
            {
                // The delegate computes y = a*e^(b*x).
                return ((double)RegressionParameters[0] * System.Math.Exp((double)RegressionParameters[1] * (double)ObservedParameters[0]));
            });

            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];
            for (int i = 0; i < m_numObservedParameters; ++i)
                m_observedParameters[i] = new Parameter();
        }

        /// <summary>
        /// Uses a chi-square tolerance of 1e-8, 500 iterations and LU decomposition.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, 1.0E-8, 500, Decomposition.LUDecomposition);
        }

        /// <summary>
        /// Gets starting values from the first and last points and then refines a and b by
        /// nonlinear regression.
        /// </summary>
        public Regression Regress(ref double[] dataX, ref double[] dataY, double chiSquareEpsilon, int numIterations, Decomposition decomposition)
        {
            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);

            // The start for a scales the span between the first and last y by xFirst/xLast. For
            // example x from 1 to 10 and y from 2 to 20 give 2 - 0.1*18 = 0.2.
            double b = dataY[0] - (((dataX[0] / dataX[dataX.Length - 1]) * (dataY[dataX.Length - 1] - dataY[0])));
            // The start for b solves y0 = a*e^(b*x0) for b. It needs a nonzero a and a nonzero
            // first y. When the first x is zero it solves yLast = a*e^(b*xLast) instead.
            double c = (dataX[0] != 0.0)
                ? (System.Math.Log((System.Math.Abs(dataY[0] / b)))) / dataX[0]
                : (System.Math.Log((System.Math.Abs(dataY[dataX.Length - 1] / b)))) / dataX[dataX.Length - 1];

            m_regressionParameters[0] = new Parameter(b);
            m_regressionParameters[1] = new Parameter(c);

            NonLinearRegression regression = new NonLinearRegression(chiSquareEpsilon, numIterations, decomposition);
            regression.LMInvoker(this);

            Finished = true;
            return this;
        }

        #region IO

        /// <summary>
        /// Returns "Exponential Model: y = a*e^(b*x)"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Exponential Model: y = a*e^(b*x)";
        }

        #endregion

        #endregion
    }
}
