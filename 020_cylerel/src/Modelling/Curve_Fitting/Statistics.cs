using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Goodness-of-fit measures read from a model that Regress has already filled in.
    /// </summary>
    public static class Statistics
    {
        /// <summary>
        /// Calculates the Standard Deviation of Fit.
        /// </summary>
        public static double StandardDeviation(ICurveFit model)
        {
            double returnValue = 0;
            double temp = 0;

            for(int i = 0; i < model.DataLength; i++)
            {
                for(int j = 0; j < model.ObservedParameters.Length; j++)
                {
                    model.ObservedParameters[j].Value = model.Data[j, i];
                }

                double calculFitted = model.RegressionDelegate();
                // Row 1 of Data is taken as the observed y for each residual.
                temp += (model.Data[1, i] - calculFitted) * (model.Data[1, i] - calculFitted);
            }

            // Divides by the degrees of freedom n - p. For example, 10 points and 4 coefficients
            // give sqrt(SSE / 6). When DataLength is no larger than the parameter count, the
            // result is not finite.
            returnValue = Math.Sqrt(temp / (model.DataLength - model.RegressionParameters.Length));
            return returnValue;
        }

        /// <summary>
        /// Calculate the Pearson Coefficient (R).
        /// </summary>
        /// <remarks>
        /// If R is close to 0, then their is an unclear relationship between the Observed and Predicted values.
        /// If R is approaching +1, then the y increases as x increases.
        /// If R approaches -1, then y decreases as x increases.
        /// </remarks>
        public static double PearsonCoefficient(ICurveFit model)
        {
            int i;
            uint j;
            double Calculated;
            double returnValue=0, xicent=0, yicent=0, num=0, den1=0, den2=0, xdif=0, ydif=0;

            int size = model.DataLength;
            // Fewer than two points return 0 instead of dividing by a zero spread.
            if(size <= 1)
            {
                returnValue = 0;
                return returnValue;
            }

            // Find the means
            for (j=0; j<size;j++) {
                for(i=0; i<model.ObservedParameters.Length; i++)
                {
                    model.ObservedParameters[i].Value = model.Data[i, j];
                }
                Calculated = model.RegressionDelegate();

                // xicent averages row 1 of Data. yicent averages the model output at each point.
                xicent += model.Data[1,j];
                yicent += model.RegressionDelegate();
            }
            xicent /= size;
            yicent /= size;

            // Calculate Pearson Coefficient
            for (j=0; j<size; j++) {
                for(i=0; i<model.ObservedParameters.Length; i++)
                {
                    model.ObservedParameters[i].Value = model.Data[i, j];
                }
                Calculated = model.RegressionDelegate();

                xdif  = model.Data[1,j] - xicent;
                ydif  = model.RegressionDelegate() - yicent;
                den1 += xdif * xdif;
                den2 += ydif * ydif;
                num  += xdif*ydif;
            }
            // A series with no spread on either side returns 0 instead of dividing by zero.
            if(den1 == 0 || den2 == 0) 
            {
                returnValue = 0;
            }
            else 
            {
                returnValue = num / (Math.Sqrt(den1) * Math.Sqrt(den2));
            }

            return returnValue;
        }
    }
}
