/*
 * Fits y = a - b*exp(-c*x^d) to one-dimensional data, the expression the delegate computes.
 * Regress derives starting values for all four parameters from the largest y and from the first
 * and last points. It then passes the model to NonLinearRegression.LMInvoker and marks it
 * Finished.
 */
using System;

using cylerel.Modelling;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Models the data as y = a - b*exp(-cx/d).
    /// 
    /// References:
    /// <list type="i">
    /// <item>http://zunzun.com/FitFunctions/Weibull.htm</item>
    /// </list>
    /// </summary>
    [System.Serializable]
    [RegressionModel("Weibull Model")]
    public class WeibullModel : Regression
    {
        #region Public methods

        /// <summary>
        /// Creates a new  WeibullModel object.
        /// </summary>
        public WeibullModel()
            : base()
        {
            this.CurveType = CurveType.Weibull;
            m_numObservedParameters = 1;
            m_numRegressionParameters = 4;

            m_regressionFunction = new RegressionFunctionDelegate(delegate()
            {
                return ((double)m_regressionParameters[0] - (double)m_regressionParameters[1] *
                System.Math.Exp(-((double)m_regressionParameters[2] * System.Math.Pow((double)m_observedParameters[0], (double)m_regressionParameters[3]))));
            });

            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];
            for (int i = 0; i < m_numObservedParameters; ++i)
                m_observedParameters[i] = new Parameter();
        }

        /// <summary>
        /// Defaults: tolerance 1e-8, 500 iterations, LU decomposition.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, 1.0E-8, 500, Decomposition.LUDecomposition);
        }

        public Regression Regress(ref double[] dataX, ref double[] dataY, double chiSquareEpsilon, int numIterations, Decomposition decomposition)
        {
            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);

            double max = Helper.Max(ref dataY);
            double mean = Helper.Mean(ref dataY);
            double min = Helper.Min(ref dataY);

            // For positive data, a starts just above the largest y, so a - y stays positive at
            // every point and the logs below stay defined.
            m_regressionParameters[0] = new Parameter(max * 1.100000);
            m_regressionParameters[1] = new Parameter(max / 1.100000);

            // With a near 1.1*max and b near max, ln((a - y)/max) is about -c*x^d, taken at the
            // first point (b1) and the last (b2). Their ratio gives d = ln|b2/b1| / ln(xLast/x0),
            // and then c = |b1| / x0^d. This needs positive, distinct end x values and a positive
            // max. Example: x0 = 1, xLast = 2, b1 = -0.5 and b2 = -2 give d = ln 4 / ln 2 = 2 and
            // c = 0.5.
            double b1 = System.Math.Log((1.100000 * max - dataY[0]) / max);
            double b2 = System.Math.Log((1.100000 * max - dataY[dataY.Length - 1]) / max);
            double b3 = System.Math.Log(System.Math.Abs(b2 / b1));
            double b4 = System.Math.Log(dataX[dataX.Length - 1] / dataX[0]);
            double b5 = b3 / b4;
            double b6 = System.Math.Abs(b1 / System.Math.Pow(dataX[0], b5));

            m_regressionParameters[2] = new Parameter(b6);
            m_regressionParameters[3] = new Parameter(b5);

            NonLinearRegression regression = new NonLinearRegression(chiSquareEpsilon, numIterations, decomposition);
            regression.LMInvoker(this);

            Finished = true;
            return this;
        }

        #region IO

        /// <summary>
        /// Returns "Weibull Model: y = a - b*exp(-cx/d)"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Weibull Model: y = a - b*exp(-cx/d)";
        }

        #endregion

        #endregion
    }
}
