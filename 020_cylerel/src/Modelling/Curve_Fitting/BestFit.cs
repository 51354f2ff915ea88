using System;
using System.Collections.Generic;
using System.Reflection;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Returns the model that best fits the data out of all the avaliable models.
    /// </summary>
    [System.Serializable]
    [RegressionModel("Best Fit Model")]
    public class BestFit : Regression
    {
        private double[] m_dataX = null;
        private double[] m_dataY = null;
        private double m_targetPearson = 0.0;

        #region Constructors

        /// <summary>
        /// Creates a new BestFit model.
        /// </summary>
        public BestFit() { }

        #endregion

        #region Public methods

        /// <summary>
        /// Uses a target Pearson coefficient of 0.99.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, 0.99);
        }

        /// <summary>
        /// Fits every registered model except BestFit itself and returns the one with the highest
        /// Pearson coefficient. The target value is stored but not used in the choice.
        /// </summary>
        public Regression Regress(ref double[] dataX, ref double[] dataY, double targetPearson)
        {
            m_dataX = dataX;
            m_dataY = dataY;
            m_targetPearson = targetPearson;

            // Reflection
            List<Type> types = Helper.GetModelsList();
            // One less than the list because BestFit is skipped, so it matches the number of
            // fitted models only if BestFit appears in the list exactly once.
            int numModels = (types.Count - 1);

            List<Regression> models = new List<Regression>();

            foreach (Type type in types)
            {
                // Skipping itself avoids endless recursion through Regress.
                if (type == typeof(BestFit)) continue;
                ConstructorInfo[] ci = type.GetConstructors();
                object[] args = null;
                Regression model = null;
                // Only a parameterless constructor is used; a type without one adds a null entry,
                // and the Regress loop below then throws on it.
                foreach (ConstructorInfo c in ci)
                {
                    ParameterInfo[] pi = c.GetParameters();
                    if (0 == pi.Length)
                    {
                        model = (c.Invoke(args) as Regression);
                        break;
                    }
                }
                models.Add(model);
            }

            // Compute the Regression for each model
            for (int i = 0; i < models.Count; ++i)
                models[i].Regress(ref dataX, ref dataY);

            // Compute the best pearson out of all the models
            double bestPearson = double.MinValue;
            int indexOfBestModel = 0;

            for (int j = 0; j < numModels; ++j)
            {
                double pearson = (models[j].PearsonCoefficient);

                // A strict comparison keeps the earlier model when two coefficients are equal.
                if (pearson > bestPearson)
                {
                    bestPearson = pearson;
                    indexOfBestModel = j;
                }
            }

            // Return the model that has the best regression out of all the others.
            return models[indexOfBestModel];
        }

        #region IO

        /// <summary>
        /// Returns "BestFit Model"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "BestFit Model";
        }

        #endregion

        #endregion
    }
}
