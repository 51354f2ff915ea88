using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Polynomial Model.
    /// </summary>
    /// <remarks>
    /// Given an array of points (x, y), calculates the coefficients of an nth degree polynomial
    /// that passes through the points.  It finds the coefficients that minimize the variance
    /// of the polynomial.
    /// 
    /// For example, a 0th degree polynomial is a constant (Intercept only for linear regression),
    /// a 1st degree polynomial is a line.
    /// </remarks>
    [Serializable]
    [RegressionModel("Polynomial Model")]
    public class PolynomialModel : Regression
    {
        #region Fields

        /// <summary>
        /// Holds the caller's Y array itself, not a copy.
        /// </summary>
        private double[] m_dataY;

        /// <summary>
        /// The default degree 3 gives four coefficients.
        /// </summary>
        private int m_degree = 3;

        #endregion

        #region Constructors

        public PolynomialModel() : base() 
        { 
            CurveType = CurveType.Polynomial;
            
            m_numObservedParameters = 1;
            // A degree-n polynomial has n + 1 coefficients, from the constant term up to the X^n
            // term.
            m_numRegressionParameters = m_degree + 1;
            // Sums RegressionParameters[i] * x^i, reading m_degree at call time so the degree
            // follows the last Regress call. For example, coefficients 1, 2, 3 at x = 2 give 1 + 4
            // + 12 = 17.
            m_regressionFunction = () => {
                double tempValue = 0.0;
                for(int i=0; i < m_degree + 1; i++)
                {
                    tempValue += (double)RegressionParameters[i] * Math.Pow((double)ObservedParameters[0], i);
                }

                return tempValue;
            };

            // The coefficient slots stay null until Regress fills them. Only the observed
            // parameters are created here.
            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];
            for(int i = 0; i < m_numObservedParameters; i++)
            {
                m_observedParameters[i] = new Parameter();
            }
        }

        /// <summary>
        /// Same setup as the default constructor, using the caller's degree.
        /// </summary>
        public PolynomialModel(int degree) : base() 
        {
            m_degree = degree;
            CurveType = CurveType.Polynomial;

            m_numObservedParameters = 1;
            m_numRegressionParameters = m_degree + 1;
            m_regressionFunction = () => {
                double tempValue = 0.0;
                for(int i=0; i < m_degree + 1; i++)
                {
                    tempValue += (double)RegressionParameters[i] * Math.Pow((double)ObservedParameters[0], i);
                }

                return tempValue;
            };

            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];
            for(int i = 0; i < m_numObservedParameters; i++)
            {
                m_observedParameters[i] = new Parameter();
            }
        }

        #endregion

        /// <summary>
        /// Uses the degree from construction or from the last Regress call.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, m_degree);   
        }

        #region Regress

        /// <summary>
        /// Finds the equation of best fit to a polynomial according to the least squares method.
        /// The standard method is used that utilizes matrix algebra, but it also has been
        /// modified to handle an arbitrary level of polynomial, rather than just linear and
        /// quadratic best fit.
        /// </summary>
        /// <param name="dataX"> X values of the data. </param>
        /// <param name="dataY"> Y values of the data. </param>
        /// <param name="degree"> Degree of polynomial curve to be fit. 0 for constant, 1 for linear, 2 for quadratic, etc. </param>
        public Regression Regress(ref double[] dataX, ref double[] dataY, int degree)
        {
            // Store Values in a handy format.
            m_degree = degree;

            // MergeArrays reads Y at each X index, so dataY must be at least as long as dataX.
            m_dataLength = dataX.Length;
            m_dataY = dataY;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);

            // Create an X Matrix of n rows and degree + 1 columns
            double[,] x = new double[m_dataLength, m_degree + 1];
            // Builds the design matrix: row i is 1, x_i, x_i^2 and so on. For example, x = 2 at
            // degree 2 gives the row 1, 2, 4.
            for(int i=0; i < m_dataLength; i++)
            {
                for(int j=0; j <= m_degree; j++)
                {
                    x[i, j] = Math.Pow(m_data[0, i], (double)j);
                }
            }

            // Turn 'x' into a matrix and store it in 'X'
            MatrixNumeric X = (MatrixNumeric)x;

            // The transpose of X is stored in XT
            MatrixNumeric XT = X.Transpose(); 

            // Matrix Multiply XT by X, store into Temp
            MatrixNumeric Temp = XT * X;

            // Store product of XT and Y into arrayFinal
            MatrixNumeric arrayFinal = XT * (MatrixNumeric)m_dataY;

            // Solves the normal equations (XT X) a = XT y. XT X is singular unless there are at
            // least degree + 1 distinct x values.
            MatrixNumeric arraySolved = Temp.SolveFor(arrayFinal);

            // Stores degree + 1 coefficients, lowest power first. m_regressionParameters is resized
            // when the degree differs from its current size.
            if(m_regressionParameters.Length != m_degree + 1)
            {
                m_numRegressionParameters = m_degree + 1;
                m_regressionParameters = new Parameter[m_numRegressionParameters];
            }
            for(int i = 0; i < m_degree + 1; i++)
            {
                RegressionParameters[i] = new Parameter(arraySolved[i, 0]);
            }			

            Finished = true;
            return this;
        }
        #endregion

        /// <summary> Returns string in the form 'rth degree polynomial.' </summary>
        public override string ToString()
        {
            // The default "rd" covers degree 3. Degree 0 and degrees above 3 get "th".
            string suffix = "rd";

            if(m_degree > 3 || m_degree == 0)
            {
                suffix = "th";
            }
            else if(m_degree == 1)
            {
                suffix = "st";
            }
            else if(m_degree == 2)
            {
                suffix = "nd";
            }
            return string.Format("Polynomial Model {0}{1} degree: Y = A + BX + CX^2 + ...", m_degree, suffix); 
        }
    }
}
