namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// A dense matrix of doubles for the normal equations of the curve fits.
    /// </summary>
    [System.Serializable]
    public class MatrixNumeric
    {
        private double[,] m_data;

        public MatrixNumeric(int rows, int cols)
        {
            m_data = new double[rows, cols];
        }

        public int NumRows
        {
            get { return m_data.GetLength(0); }
        }

        public int NumColumns
        {
            get { return m_data.GetLength(1); }
        }

        public double this[int i, int j]
        {
            get { return m_data[i, j]; }
            set { m_data[i, j] = value; }
        }

        /// <summary>
        /// The array behind the matrix, not a copy.
        /// </summary>
        public static explicit operator double[,](MatrixNumeric m)
        {
            return m.m_data;
        }

        /// <summary>
        /// Wraps the array without copying it.
        /// </summary>
        public static explicit operator MatrixNumeric(double[,] a)
        {
            MatrixNumeric m = new MatrixNumeric(0, 0);
            m.m_data = a;
            return m;
        }

        /// <summary>
        /// A column vector (n x 1).
        /// </summary>
        public static explicit operator MatrixNumeric(double[] v)
        {
            MatrixNumeric m = new MatrixNumeric(v.Length, 1);
            for (int i = 0; i < v.Length; i++)
                m.m_data[i, 0] = v[i];
            return m;
        }

        public MatrixNumeric Clone()
        {
            return (MatrixNumeric)(double[,])m_data.Clone();
        }

        public MatrixNumeric Transpose()
        {
            MatrixNumeric t = new MatrixNumeric(NumColumns, NumRows);
            for (int i = 0; i < NumRows; i++)
                for (int j = 0; j < NumColumns; j++)
                    t.m_data[j, i] = m_data[i, j];
            return t;
        }

        public static MatrixNumeric operator *(MatrixNumeric a, MatrixNumeric b)
        {
            if (a.NumColumns != b.NumRows)
                throw new System.ArgumentException("MatrixNumeric inner dimensions must agree.");

            MatrixNumeric c = new MatrixNumeric(a.NumRows, b.NumColumns);
            for (int i = 0; i < a.NumRows; i++)
                for (int j = 0; j < b.NumColumns; j++)
                {
                    double s = 0;
                    for (int k = 0; k < a.NumColumns; k++)
                        s += a.m_data[i, k] * b.m_data[k, j];
                    c.m_data[i, j] = s;
                }
            return c;
        }

        /// <summary>
        /// Solves this * X = b by LU decomposition; throws SingularException when it can't.
        /// </summary>
        public MatrixNumeric SolveFor(MatrixNumeric b)
        {
            return new LUDecomposition(this).SolveFor(b);
        }

        /// <summary>
        /// The given rows, in the given order, of columns j0 to j1 (inclusive).
        /// </summary>
        public MatrixNumeric GetMatrix(int[] rows, int j0, int j1)
        {
            MatrixNumeric m = new MatrixNumeric(rows.Length, j1 - j0 + 1);
            for (int i = 0; i < rows.Length; i++)
                for (int j = j0; j <= j1; j++)
                    m.m_data[i, j - j0] = m_data[rows[i], j];
            return m;
        }
    }
}
