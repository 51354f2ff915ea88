/*
 * Factors a matrix into a unit lower triangle and an upper triangle with partial pivoting, storing
 * both in one array. The constructor does all the work column by column, recording row swaps in
 * piv and their parity in pivsign. The properties read the factors back out, and Determinant
 * multiplies the diagonal by that sign. SolveFor reuses the factors to solve A X = B for any
 * number of right-hand columns, so one factorization serves many solves.
 */
using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Returns the Lower and Upper triangular factors, using partial pivoting.
    /// </summary>
    [System.Serializable]
    public class LUDecomposition
    {
        /// <summary>
        /// L sits strictly below the diagonal with its unit diagonal implied; U occupies the
        /// diagonal and above.
        /// </summary>
        private double[,] LU;
        /// <summary>
        /// Either +1 or -1, flipped on each row swap, giving the determinant its sign.
        /// </summary>
        private int pivsign;
        /// <summary>
        /// piv[i] is the original row index now found at row i.
        /// </summary>
        private int[] piv;

        #region Properties

        /// <summary>
        /// Number of rows.
        /// </summary>
        /// <returns></returns>
        private int m
        {
            get { return LU.GetLength(0); }
        }

        /// <summary>
        /// Number of columns.
        /// </summary>
        /// <returns></returns>
        private int n
        {
            get { return LU.GetLength(1); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new LUDecomposition object with the specified square matrix
        /// as the source.
        /// </summary>
        /// <param name="A"></param>
        public LUDecomposition(MatrixNumeric A)
        {
            LU = (double[,])A.Clone();
            piv = new int[m];

            for (int i = 0; i < m; ++i)
            {
                piv[i] = i;
            }

            pivsign = 1;

            // Working copy of column j; the entries above row i already hold finished U values
            // when row i uses them.
            double[] LUcolj = new double[m];

            for (int j = 0; j < n; ++j)
            {
                for (int i = 0; i < m; ++i)
                {
                    LUcolj[i] = LU[i, j];
                }

                for (int i = 0; i < m; ++i)
                {
                    // Rows above the diagonal subtract i terms and rows at or below it subtract j
                    // terms, giving U entries above and unscaled L entries below.
                    int kmax = Math.Min(i, j);
                    double s = 0;

                    for (int k = 0; k < kmax; k++)
                    {
                        s += LU[i, k] * LUcolj[k];
                    }

                    // Writes the reduced value to both the matrix and the working column, so later
                    // rows and the pivot search see it.
                    LU[i, j] = LUcolj[i] -= s;
                }

                // Picks the row at or below the diagonal with the largest magnitude in this
                // column, so the L entries made by the division below are at most 1 in magnitude.
                int p = j;
                for (int i = j + 1; i < m; ++i)
                {
                    if (Math.Abs(LUcolj[i]) > Math.Abs(LUcolj[p]))
                    {
                        p = i;
                    }
                }

                if (p != j)
                {
                    // Swaps whole rows, finished L columns included, so every stored entry follows
                    // its row.
                    for (int k = 0; k < n; k++)
                    {
                        double t = LU[p, k];
                        LU[p, k] = LU[j, k];
                        LU[j, k] = t;
                    }

                    int v = piv[p];
                    piv[p] = piv[j];
                    piv[j] = v;
                    pivsign = -pivsign;
                }

                // A zero pivot skips the scaling; IsNonSingular then reports false and SolveFor
                // refuses the matrix.
                if ((j < m) & (LU[j, j] != 0))
                {
                    for (int i = j + 1; i < m; ++i)
                    {
                        LU[i, j] /= LU[j, j];
                    }
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns true if the matrix is non-singular.
        /// </summary>
        /// <returns></returns>
        public bool IsNonSingular
        {
            get
            {
                for (int j = 0; j < n; j++)
                {
                    if (LU[j, j] == 0)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the lower triangular factor.
        /// </summary>
        /// <returns></returns>
        public MatrixNumeric L
        {
            get
            {
                // L has the stored array's m-by-n shape, taken from below the diagonal with ones
                // on it.
                MatrixNumeric M = new MatrixNumeric(m, n);
                double[,] l = (double[,])M;
                for (int i = 0; i < m; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        if (i > j)
                        {
                            l[i, j] = LU[i, j];
                        }
                        else if (i == j)
                        {
                            l[i, j] = 1.0;
                        }
                        else
                        {
                            l[i, j] = 0.0;
                        }
                    }
                }

                M = (MatrixNumeric)l;
                return M;
            }
        }

        /// <summary>
        /// Returns the upper triangular factor.
        /// </summary>
        /// <returns></returns>
        public MatrixNumeric U
        {
            get
            {
                // U is n by n, copied from the diagonal and above.
                MatrixNumeric M = new MatrixNumeric(n, n);
                double[,] u = (double[,])M;
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        if (i <= j)
                        {
                            u[i, j] = LU[i, j];
                        }
                        else
                        {
                            u[i, j] = 0.0;
                        }
                    }
                }

                M = (MatrixNumeric)u;
                return M;
            }
        }

        /// <summary>
        /// Returns the pivot vector.
        /// </summary>
        /// <returns></returns>
        public int[] Pivot
        {
            get
            {
                // Returns a new array, so callers cannot change the stored swaps.
                int[] p = new int[m];
                for (int i = 0; i < m; ++i)
                    p[i] = piv[i];

                return p;
            }
        }

        /// <summary>
        /// Returns the double pivot vector.
        /// </summary>
        /// <returns></returns>
        public double[] DoublePivot
        {
            get
            {
                double[] vals = new double[m];
                for (int i = 0; i < m; i++)
                    vals[i] = (double)piv[i];
                return vals;
            }
        }

        /// <summary>
        /// Finds the determinant of the matrix. Must be a square matrix.
        /// </summary>
        /// <returns></returns>
        public double Determinant()
        {
            if (m != n)
            {
                throw new System.ArgumentException("MatrixNumeric must be square.");
            }
            // Example: [[0, 1], [2, 3]] is swapped once, so pivsign is -1; the diagonal holds 2
            // and 1, and the result is -2.
            double d = (double)pivsign;

            for (int j = 0; j < n; j++)
                d *= LU[j, j];
            return d;
        }

        /// <summary>
        /// Solves the data using the LU decomposition of the square matrix.
        /// </summary>
        /// <param name="B"></param>
        /// <returns></returns>
        public MatrixNumeric SolveFor(MatrixNumeric B)
        {
            // B must have one row per row of the factored matrix; a singular factorization raises
            // SingularException instead of dividing by zero.
            if (B.NumRows != m)
            {
                throw new System.ArgumentException("MatrixNumeric row dimensions must agree.");
            }
            if (!this.IsNonSingular)
            {
                throw new SingularException("MatrixNumeric is singular.");
            }

            int nx = B.NumColumns;
            // Passes the pivot vector so that B's rows line up with the swapped rows of the
            // factors.
            MatrixNumeric M = B.GetMatrix(piv, 0, nx - 1);
            double[,] l = (double[,])M;

            // Forward substitution with the unit lower triangle; no division is needed because L's
            // diagonal is 1.
            for (int k = 0; k < n; k++)
            {
                for (int i = k + 1; i < n; ++i)
                {
                    for (int j = 0; j < nx; j++)
                    {
                        l[i, j] -= l[k, j] * LU[i, k];
                    }
                }
            }

            // Back substitution with the upper triangle, from the last row up, dividing by each
            // diagonal entry.
            for (int k = n - 1; k >= 0; --k)
            {
                for (int j = 0; j < nx; ++j)
                {
                    l[k, j] /= LU[k, k];
                }
                for (int i = 0; i < k; ++i)
                {
                    for (int j = 0; j < nx; ++j)
                    {
                        l[i, j] -= l[k, j] * LU[i, k];
                    }
                }
            }

            M = (MatrixNumeric)l;
            return M;
        }

        #endregion
    }
}
