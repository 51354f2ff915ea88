using System;
using System.Collections.Generic;
using System.Reflection;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Helpers shared by the curve-fit models: finding the model types, evaluating a fitted model
    /// over data, and small array statistics.
    /// </summary>
    public static class Helper
    { 
        /// <summary>
        /// Returns each type in this assembly that carries RegressionModelAttribute, in GetTypes
        /// order. On any exception the types gathered so far are returned, possibly none.
        /// </summary>
        public static List<Type> GetModelsList()
        {
            var l_lstReturn = new List<Type>();
            
            try
            {
                var l_assembly = Assembly.GetExecutingAssembly();
                Type l_tmpType;
                Attribute l_tmpAttribute;
                foreach(Type l_type in l_assembly.GetTypes())
                {
                    l_tmpType = l_type;
                    foreach(object l_tmpObject in l_tmpType.GetCustomAttributes(true))
                    {
                        l_tmpAttribute = (Attribute)l_tmpObject;
                        // The match is on the exact type, so attributes derived from
                        // RegressionModelAttribute are not counted.
                        if(l_tmpAttribute.GetType() == typeof(RegressionModelAttribute))
                        {
                            l_lstReturn.Add(l_tmpType);
                        }
                    }
                }
            }
            catch {}

            return l_lstReturn;
        }
         
        /// <summary> Calculate all Y values. </summary>
        /// <param name="calculatedFitted"> Array to store calculated values. </param>
        public static void CalculateFitted(ICurveFit model, double[] calculatedFitted)
        {
            // RegressionDelegate takes no arguments and reads the observed parameters, so
            // parameter j is set from row j of Data before each call. calculatedFitted needs at
            // least DataLength entries.
            for(int i = 0; i < model.DataLength; i++)
            {
                for(int j = 0; j < model.ObservedParameters.Length; j++)
                {
                    model.ObservedParameters[j].Value = model.Data[j, i];
                }
                calculatedFitted[i] = model.RegressionDelegate();
            }
        }

        /// <summary>
        /// Calculates set of points.
        /// </summary>
        /// <param name="xPoints">Points to be calculated.</param>
        /// <param name="calculatedFitted">Calculated points</param>
        public static void CalculateFitted(ICurveFit model, float[] xPoints, float[] calculatedFitted)
        {
            for(int i = 0; i < xPoints.Length; i++)
            {
                for(int j = 0; j < model.ObservedParameters.Length; j++)
                {
                    // Every observed parameter gets the same x, so this overload and the next one
                    // suit single-variable models such as the polynomial.
                    model.ObservedParameters[j].Value = xPoints[i];
                }
                calculatedFitted[i] = (float)model.RegressionDelegate();
            }
        }

        /// <summary>
        /// Calculates a single point.
        /// </summary>
        /// <param name="xPoint">Point to be calculated.</param>
        public static void CalculateFitted(ICurveFit model, float xPoint, ref float calculatedY)
        {
            for(int j = 0; j < model.ObservedParameters.Length; j++)
            {
                model.ObservedParameters[j].Value = xPoint;
            }
            // The model's observed parameters stay set to xPoint afterwards.
            calculatedY = (float)model.RegressionDelegate();
        }

        /// <summary> Merges Arrays and returns a two dimensional array.</summary>
        public static double[,] MergeArrays(ref double[] X, ref double[] Y)
        {
            // Row 0 holds X and row 1 holds Y. Y must be at least as long as X, and any extra Y
            // values are dropped.
            double[,] returnValue = new double[2, X.Length];
            for(int i = 0; i < X.Length; i++)
            {
                returnValue[0, i] = X[i];
                returnValue[1, i] = Y[i];
            }
            return returnValue;
        }

        /// <summary> Searches through an array to find Maximum Value.</summary>
        public static double Max(ref double[] data)
        {
            // Starts from the first value, so an empty array returns 0.
            double max = data.Length > 0 ? data[0] : 0.0;
            for(int i = 0; i < data.Length; i++)
            {
                max = Math.Max(max, data[i]);
            }
            return max;
        }

        /// <summary> Searches array for Maximum Value, returns Index.</summary>
        public static int IndexOfMax(ref double[] data, int startIndex)
        {
            // Compares absolute values, and on ties keeps the first index. Returns 0 when
            // startIndex is past the end or every value from startIndex on is zero.
            int maxIndex = 0;
            double max = 0.0;
            if(startIndex < data.Length) // Prevents index out of bounds
            {
                for(int i = startIndex; i < data.Length; i++)
                {
                    if(max < Math.Abs(data[i]))
                    {
                        maxIndex = i;
                        max = Math.Abs(data[i]);
                    }
                }
            }
            return maxIndex;
        }

        /// <summary> Searches array to find minimum value.</summary>
        public static double Min(ref double[] data)
        {
            // Throws on an empty array.
            double min = data[0];
            for(int i = 1; i < data.Length; i++)
            {
                min = Math.Min(min, data[i]);
            }
            return min;
        }

        /// <summary> Calculates mean value.</summary>
        public static double Mean(ref double[] data)
        {
            double mean = 0.0;
            for(int i = 0; i < data.Length; i++)
            {
                mean += data[i];
            }
            // An empty array gives 0/0, which is NaN.
            return mean / data.Length;
        }
    }
}
