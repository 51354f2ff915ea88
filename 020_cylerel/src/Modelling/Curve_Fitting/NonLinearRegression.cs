using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Class for non linear regression.
    /// </summary>
    /// <remarks>
    /// Based on:
    /// Levenberg-Marquardt Non-linear minimisation algorithm
    /// </remarks>
    public class NonLinearRegression
    {
        #region Data Members
        private int m_numIterations;
        private double m_chiSquareEpsilon;
        private double m_chiSquare;
        private cylerel.Modelling.Curve_Fitting.Decomposition m_decompositon = Decomposition.LUDecomposition;
        #endregion

        #region constructors
        /// <summary>
        /// A constructor, allowing the user to specify a decomposition method.
        /// </summary>
        /// <param name="chiSquareEpsilon">The enclosing interval for chiSquare.</param>
        /// <param name="numIterations">The number of iterations of the algorithm.</param>
        /// <param name="decomposition">The decomposition method to be used (LU or SVD).</param>
        public NonLinearRegression(
            double chiSquareEpsilon,
            int numIterations,
            cylerel.Modelling.Curve_Fitting.Decomposition decomposition)
        {
            m_chiSquareEpsilon = chiSquareEpsilon;
            m_numIterations = numIterations;
            m_decompositon = decomposition;
        }
        #endregion

        #region member functions

        /// <summary>
        /// Proformes an Levenberg-Marquardt Non-linear minimisation algorithm
        /// </summary>
        public void LMInvoker(ICurveFit model)
        {
            double lastChiSquare = 0;

            try
            {
                // The 3 passed here is fixed for every model.
                LevenbergMarquardt LM = new LevenbergMarquardt(model, 3, m_decompositon);

                for (int i = 0; i < m_numIterations; i++)
                {
                    m_chiSquare = LM.Iterate();

                    // Convergence is checked only from the third iteration, i > 1. It stops when
                    // chi-square changes by less than epsilon.
                    if (i > 1 && Math.Abs(lastChiSquare - m_chiSquare) < m_chiSquareEpsilon) break;

                    lastChiSquare = m_chiSquare;
                }
            }
            catch (SingularException)
            {
                LevenbergMarquardt LM = new LevenbergMarquardt(model, 3, Decomposition.SingularValueDecomposition);

                for (int i = 0; i < 500; i++)
                {
                    m_chiSquare = LM.Iterate();

                    if (i > 1 && Math.Abs(lastChiSquare - m_chiSquare) < m_chiSquareEpsilon) break;

                    lastChiSquare = m_chiSquare;
                }
            }
            catch { }

        }

        /// <summary>
        /// Proformes a Gauss-Newton minimisation algorithm
        /// </summary>
        public void GNInvoker(ICurveFit model)
        {
            GaussNewton GN = new GaussNewton(model, 3);

            // Gauss-Newton always runs the full iteration count, with no convergence test and no
            // exception handling.
            for (int i = 0; i < m_numIterations; i++) m_chiSquare = GN.Iterate();
        }
        #endregion
    }

    /// <summary>
    /// Exception class, for decomposition methods that fail due to singular matrices.
    /// </summary>
    public class SingularException : Exception
    {
        public SingularException(string message) : base(message) { }
    }
}
