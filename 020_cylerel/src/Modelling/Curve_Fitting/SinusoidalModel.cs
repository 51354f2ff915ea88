/*
 * Fits y = a + b*cos(c*x + d) to one-dimensional data. The constructor sets up a delegate that
 * evaluates the curve from the current regression parameters and the current observed x. Regress
 * stores the data, picks starting parameters and hands the model to NonLinearRegression.LMInvoker,
 * then marks it Finished.
 */
using System;

using cylerel.Modelling;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Models the data as y = a + b*cos(cx+d).
    /// 
    /// References:
    /// <list type="i">
    /// <item>http://zunzun.com/FitFunctions/Sinusoidal.htm</item>
    /// </list>
    /// </summary>
    [System.Serializable]
    [RegressionModel("Sinusoidal Model")]
    public class SinusoidalModel : Regression
    {
        #region Public methods

        /// <summary>
        /// Creates a new SinusoidalModel object.
        /// </summary>
        public SinusoidalModel()
            : base()
        {
            this.CurveType = CurveType.Sinusoidal;
            m_numObservedParameters = 1;
            m_numRegressionParameters = 4;

            m_regressionFunction = new RegressionFunctionDelegate(delegate()
            {
                return ((double)RegressionParameters[0]
                + ((double)RegressionParameters[1]
                * System.Math.Cos((double)RegressionParameters[2] * (double)ObservedParameters[0] + (double)RegressionParameters[3])));
            });

            // The regression parameters get values only in Regress, so the function is not meant
            // to be evaluated before then.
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

            // The offset starts at the mean and the amplitude at half the range; c and d start
            // from fixed values. Example: y = [1, 3, 5] gives a = 3 and b = 2.
            m_regressionParameters[0] = new Parameter(mean);
            m_regressionParameters[1] = new Parameter(0.5 * (max - min));
            m_regressionParameters[2] = new Parameter(0.0013);
            m_regressionParameters[3] = new Parameter(-0.009);

            NonLinearRegression regression = new NonLinearRegression(chiSquareEpsilon, numIterations, decomposition);
            regression.LMInvoker(this);

            Finished = true;

            return this;
        }

        /// <summary>
        /// Default settings: chi-square tolerance 1e-8, 500 iterations, LU decomposition.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, 1.0E-8, 500, Decomposition.LUDecomposition);
        }

        #region IO

        /// <summary>
        /// Returns "Sinusoidal Model: y = a + b*cos(cx+d)"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Sinusoidal Model: y = a + b*cos(cx+d)";
        }

        #endregion

        #endregion
    }
}
