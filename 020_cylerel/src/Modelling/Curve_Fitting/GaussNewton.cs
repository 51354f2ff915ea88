namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Gauss-Newton minimisation: each step solves the undamped normal equations by LU and is
    /// always taken.
    /// </summary>
    public class GaussNewton : LevenbergMarquardt
    {
        public GaussNewton(ICurveFit model, int numberOfDerivativePoints)
            : base(model, numberOfDerivativePoints, Decomposition.LUDecomposition)
        {
        }

        public override double Iterate()
        {
            double[,] alpha;
            double[] beta;
            NormalEquations(out alpha, out beta);

            double[] delta = Solve(alpha, beta, Decomposition.LUDecomposition);
            Parameter[] p = m_model.RegressionParameters;
            for (int i = 0; i < p.Length; i++) p[i].Value += delta[i];

            return ChiSquare();
        }
    }
}
