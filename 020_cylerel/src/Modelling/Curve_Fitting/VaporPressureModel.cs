/*
 * Fits y = e^(a + b/x + c*ln x) to one-dimensional data. The constructor sets up a delegate that
 * evaluates that expression from the current parameters and observed x. Regress stores the data,
 * sets starting parameters and passes the model to NonLinearRegression.LMInvoker before marking it
 * Finished.
 */
using System;

using cylerel.Modelling;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Models the data as y = e^(a + b/x + c*lnx).
    /// 
    /// References:
    /// <list type="i">
    /// <item>http://zunzun.com/FitFunctions/VaporPressure.htm</item>
    /// </list>
    /// </summary>
    [System.Serializable]
    [RegressionModel("Vapor Pressure Model")]
    public class VaporPressureModel : Regression
    {
        #region Public methods

        /// <summary>
        /// Creates a new VaporPressureModel object.
        /// </summary>
        public VaporPressureModel()
            : base()
        {
            this.CurveType = CurveType.VaporPressure;

            m_numObservedParameters = 1;
            m_numRegressionParameters = 3;

            // x must be positive: zero divides by zero, and a negative x has no real logarithm.
            m_regressionFunction = new RegressionFunctionDelegate(delegate()
            {
                return System.Math.Exp
                ((double)RegressionParameters[0]
                + ((double)RegressionParameters[1] / (double)ObservedParameters[0])
                + ((double)RegressionParameters[2] * System.Math.Log((double)ObservedParameters[0])));
            });

            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];
            for (int i = 0; i < m_numObservedParameters; ++i)
                m_observedParameters[i] = new Parameter();
        }

        public Regression Regress(ref double[] dataX, ref double[] dataY, double chiSquareEpsilon, int numIterations, Decomposition decomposition)
        {
            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);

            double max = Helper.Max(ref dataY);
            double mean = Helper.Mean(ref dataY);
            double min = Helper.Min(ref dataY);

            double sum = 0.0;

            // Averages ln|y| over the data for the starting value of c; a zero y makes that log
            // negative infinity.
            for (int i = 0; i < dataY.Length; ++i)
            {
                sum += System.Math.Log(System.Math.Abs(dataY[i]));
            }

            sum /= dataY.Length;

            // Example: y = [e, e^3] gives a mean log of 2, so c starts at -2; max = e^3 (about
            // 20.09) puts b at about -30.1, and a starts at 1.
            m_regressionParameters[0] = new Parameter(1.0);
            m_regressionParameters[1] = new Parameter((-1.5 * max));
            m_regressionParameters[2] = new Parameter(-sum);

            NonLinearRegression regression = new NonLinearRegression(chiSquareEpsilon, numIterations, decomposition);
            regression.LMInvoker(this);

            Finished = true;
            return this;
        }

        /// <summary>
        /// Same defaults as the other models: tolerance 1e-8, 500 iterations, LU decomposition.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, 1.0E-8, 500, Decomposition.LUDecomposition);
        }

        #region IO

        /// <summary>
        /// Returns "Vapor Pressure Model: y = e^(a + b/x + c*lnx)"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Vapor Pressure Model: y = e^(a + b/x + c*lnx)";
        }

        #endregion

        #endregion
    }
}
