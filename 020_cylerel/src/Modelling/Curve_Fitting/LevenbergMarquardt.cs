using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Levenberg-Marquardt minimisation of the chi-square of a model over its data, with numeric
    /// derivatives. Data rows 0..k-1 hold the observed inputs and row k the measured y, k being
    /// the number of observed parameters.
    /// </summary>
    public class LevenbergMarquardt
    {
        protected ICurveFit m_model;
        private int m_numberOfDerivativePoints;
        private Decomposition m_decomposition;
        private double m_lambda = 0.001;

        public LevenbergMarquardt(ICurveFit model, int numberOfDerivativePoints, Decomposition decomposition)
        {
            m_model = model;
            m_numberOfDerivativePoints = numberOfDerivativePoints;
            m_decomposition = decomposition;
        }

        /// <summary>
        /// One step: the damping grows until a step lowers chi-square (the parameters stay put
        /// when none does by the time the damping passes 1e10). Returns the chi-square reached.
        /// </summary>
        public virtual double Iterate()
        {
            double chiSquare = ChiSquare();
            double[,] alpha;
            double[] beta;
            NormalEquations(out alpha, out beta);

            Parameter[] p = m_model.RegressionParameters;
            double[] start = new double[p.Length];
            for (int i = 0; i < p.Length; i++) start[i] = p[i].Value;

            do
            {
                double[,] a = (double[,])alpha.Clone();
                for (int i = 0; i < p.Length; i++) a[i, i] *= 1 + m_lambda;

                double[] delta = Solve(a, beta, m_decomposition);
                for (int i = 0; i < p.Length; i++) p[i].Value = start[i] + delta[i];

                double next = ChiSquare();
                if (next < chiSquare)
                {
                    m_lambda /= 10;
                    return next;
                }
                m_lambda *= 10;
            }
            while (m_lambda < 1e10);

            for (int i = 0; i < p.Length; i++) p[i].Value = start[i];
            return chiSquare;
        }

        /// <summary>
        /// Sum of the squared residuals at the current parameters.
        /// </summary>
        protected double ChiSquare()
        {
            double sum = 0;
            int k = m_model.ObservedParameters.Length;
            for (int i = 0; i < m_model.DataLength; i++)
            {
                double r = m_model.Data[k, i] - Evaluate(i);
                sum += r * r;
            }
            return sum;
        }

        /// <summary>
        /// J^T J and J^T r, J being the derivatives of the model by each regression parameter at
        /// each data point and r the residuals.
        /// </summary>
        protected void NormalEquations(out double[,] alpha, out double[] beta)
        {
            Parameter[] p = m_model.RegressionParameters;
            int k = m_model.ObservedParameters.Length;
            alpha = new double[p.Length, p.Length];
            beta = new double[p.Length];
            double[] d = new double[p.Length];

            for (int i = 0; i < m_model.DataLength; i++)
            {
                double y = Evaluate(i);
                for (int j = 0; j < p.Length; j++)
                {
                    double v = p[j].Value;
                    double h = p[j].DerivativeStep;
                    p[j].Value = v + h;
                    double up = Evaluate(i);
                    if (m_numberOfDerivativePoints <= 2)
                    {
                        d[j] = (up - y) / h;
                    }
                    else
                    {
                        p[j].Value = v - h;
                        d[j] = (up - Evaluate(i)) / (2 * h);
                    }
                    p[j].Value = v;
                }

                double r = m_model.Data[k, i] - y;
                for (int j = 0; j < p.Length; j++)
                {
                    beta[j] += d[j] * r;
                    for (int l = 0; l < p.Length; l++) alpha[j, l] += d[j] * d[l];
                }
            }
        }

        /// <summary>
        /// The model's value at data point i.
        /// </summary>
        private double Evaluate(int i)
        {
            Parameter[] observed = m_model.ObservedParameters;
            for (int j = 0; j < observed.Length; j++) observed[j].Value = m_model.Data[j, i];
            return m_model.RegressionDelegate();
        }

        /// <summary>
        /// Solves a x = b. The LU solve throws SingularException on a singular a; the SVD solve
        /// (a is symmetric and positive semi-definite here, so its eigen decomposition by Jacobi
        /// rotations is its SVD) works on a scaled to a unit diagonal, so parameters of very
        /// different size count alike, and drops the directions whose singular value is
        /// negligible.
        /// </summary>
        protected static double[] Solve(double[,] a, double[] b, Decomposition decomposition)
        {
            int n = b.Length;
            double[] x = new double[n];
            if (decomposition == Decomposition.LUDecomposition)
            {
                MatrixNumeric solved = ((MatrixNumeric)a).SolveFor((MatrixNumeric)b);
                for (int i = 0; i < n; i++) x[i] = solved[i, 0];
                return x;
            }

            double[] scale = new double[n];
            for (int i = 0; i < n; i++) scale[i] = a[i, i] > 0 ? 1 / Math.Sqrt(a[i, i]) : 1;
            double[,] s = new double[n, n];
            double[,] v = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                v[i, i] = 1;
                for (int j = 0; j < n; j++) s[i, j] = a[i, j] * scale[i] * scale[j];
            }

            for (int sweep = 0; sweep < 50; sweep++)
            {
                double off = 0;
                for (int p = 0; p < n; p++)
                    for (int q = p + 1; q < n; q++) off += s[p, q] * s[p, q];
                if (off < 1e-30) break;

                for (int p = 0; p < n; p++)
                    for (int q = p + 1; q < n; q++)
                    {
                        if (s[p, q] == 0) continue;
                        double theta = (s[q, q] - s[p, p]) / (2 * s[p, q]);
                        double t = (theta >= 0 ? 1 : -1) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                        double c = 1 / Math.Sqrt(t * t + 1), sn = t * c;
                        for (int r = 0; r < n; r++)
                        {
                            double srp = s[r, p], srq = s[r, q];
                            s[r, p] = c * srp - sn * srq;
                            s[r, q] = sn * srp + c * srq;
                        }
                        for (int r = 0; r < n; r++)
                        {
                            double spr = s[p, r], sqr = s[q, r];
                            s[p, r] = c * spr - sn * sqr;
                            s[q, r] = sn * spr + c * sqr;
                            double vrp = v[r, p], vrq = v[r, q];
                            v[r, p] = c * vrp - sn * vrq;
                            v[r, q] = sn * vrp + c * vrq;
                        }
                    }
            }

            double max = 0;
            for (int i = 0; i < n; i++) max = Math.Max(max, Math.Abs(s[i, i]));
            for (int j = 0; j < n; j++)
            {
                if (Math.Abs(s[j, j]) <= 1e-15 * max) continue;
                double coef = 0;
                for (int i = 0; i < n; i++) coef += v[i, j] * b[i] * scale[i];
                coef /= s[j, j];
                for (int i = 0; i < n; i++) x[i] += coef * v[i, j] * scale[i];
            }
            return x;
        }
    }
}
