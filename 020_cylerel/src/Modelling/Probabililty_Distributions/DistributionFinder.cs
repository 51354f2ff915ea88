using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using cylerel.Modelling.Curve_Fitting;

namespace cylerel.Modelling.Probabililty_Distributions
{
    /// <summary>
    /// Object to identify the distribution that best describes a given set of data
    /// </summary>
    [Serializable()]
    public class DistributionFinder
    {
        #region Data Fitting
        /// <summary>
        /// Estimate the given data uses as many probability distributions as we have
        /// </summary>
        /// <param name="data">The data to be fitted</param>
        /// <param name="distribution">The estimated distribution</param>
        /// <param name="parameters">The distribution's parameter values</param>
        /// <returns>Degree of confidence in the resulting estimation</returns>
        public float Estimate(ref float[] data, out  IDistribution distribution, out DistributionParameters parameters)
        {
            // The candidates are every type in this assembly carrying
            // ProbabilityDistributionAttribute.
            List<Type> distranceList = GetDistributionsList();

            List<IDistribution> distributions = new List<IDistribution>();

            // Find the parameterless constructors of the Distribution objects:
            foreach (Type type in distranceList)
            {
                ConstructorInfo[] infoArray = type.GetConstructors();
                // No paremters
                object[] args = null;
                IDistribution newDistribution = null;

                foreach (ConstructorInfo confInfo in infoArray)
                {
                    ParameterInfo[] paramInfo = confInfo.GetParameters();
                    // If this is the parameterless constructor
                    if (paramInfo.Length == 0)
                    {
                        // Invoke it and cast it into an IDistribution object
                        newDistribution = confInfo.Invoke(args) as IDistribution;
                        // Types with no public parameterless constructor add null to the list, and
                        // the later Estimate call on it throws.
                        break;
                    }
                }
                // Add it to the list of Distributions
                distributions.Add(newDistribution);
            }


            return Estimate(ref data, distributions, out distribution, out parameters);
        }

        /// <summary>
        /// Estimate the given data using the given list of IDistributions
        /// </summary>
        /// <param name="data">The data to be fitted</param>
        /// <param name="distribution">The estimated distribution</param>
        /// <param name="parameters">The distribution's parameter values</param>
        /// <returns>Degree of confidence in the resulting estimation</returns>
        public float Estimate(ref float[] data, List<IDistribution> distributions, out IDistribution distribution, out DistributionParameters parameters)
        {
            // If empty data is passed, return
            if(data == null || data.Rank == 0 || data.Length <=10 )
            {
                distribution = null;
                parameters = null;
                // Ten or fewer samples are rejected with NaN and null outputs.
                return float.NaN;
            }

            // Set up data structures
            float[] confidenceArray = new float[distributions.Count];
            DistributionParameters[] parametersArray = new DistributionParameters[distributions.Count];

            // Estimate the data with each of the given probability distributions
            for (int distributionIndex = 0; distributionIndex < distributions.Count; distributionIndex++)
            {
                // Estimate the parameters of data using each of the distributions
                distributions[distributionIndex].Estimate(ref data, out parameters);
                parametersArray[distributionIndex] = parameters;

                // Generate histograms of the data for comparison
                float[] yData, yEstimated;
                // Both histograms use data.Length / 5 bins. If histogram generation fails, the
                // outputs are null, and the Pearson helper's catch returns 0 for that candidate.
                GenerateHistograms(ref data, distributions[distributionIndex], parameters, out yData, out yEstimated);

                // Calculate the Pearson coefficient
                confidenceArray[distributionIndex] = PearsonCoefficient(ref yData, ref yEstimated);
            }

            // Find the index of the distribution with the highest pearson coefficient
            float maxConfidence = -1;
            int closestIndex = 0;
            for (int distributionIndex = 0; distributionIndex < distributions.Count; distributionIndex++)
            {
                if (confidenceArray[distributionIndex] > maxConfidence)
                {
                    maxConfidence = confidenceArray[distributionIndex];
                    closestIndex = distributionIndex;
                }
            }

            // Set out parameters
            distribution = distributions[closestIndex];
            parameters = parametersArray[closestIndex];

            // Return degree of confidence in the output
            return maxConfidence;
        }

        public float CompareDataAndEstimated(ref float[] data, IDistribution distribution, DistributionParameters parameters)
        {
            float confidence = -1;
            try
            {
                // Generate yData correctly
                int nBins;
                float[] yData;

                // Fixed bin counts here (20 discrete, 50 continuous), unlike GenerateHistograms,
                // which scales with the data length. Any exception yields -1.
                if (distribution is IDiscreteDistribution)
                {
                    nBins = 20;
                    yData = HistogramData(ref data, nBins);
                }
                else
                {
                    nBins = 50;
                    yData = HistogramData(ref data, ArrayMin(ref data), ArrayMax(ref data), nBins);
                }


                // Generate estimated data
                float[] yEstimated = Generate(ref data, nBins, distribution, parameters);
                Normalise(ref yData, ref yEstimated);

                // Calculate the Pearson coefficient
                confidence = PearsonCoefficient(ref yData, ref yEstimated);


            }
            catch
            {
                confidence = -1;
            }

            return confidence;
        }

        /// <summary>
        /// Will try to generate histograms of a data set and an estimated data set that is generated
        /// from a given distribution and its associated parameters.
        /// </summary>
        /// <param name="data">Original data set</param>
        /// <param name="distribution">estimating distribution</param>
        /// <param name="parameters">parameters of the estimating distribution</param>
        /// <param name="histData">out variable for the histogram of the original data set</param>
        /// <param name="histEstimated">output variable for the histogram of the estimated data</param>
        public void GenerateHistograms(ref float[] data, IDistribution distribution, DistributionParameters parameters, out float[] histData, out float[] histEstimated)
        {
            try
            {
                // Generate yData correctly
                int nBins;
                if (distribution is IDiscreteDistribution)
                {
                    // About five samples per bin: 100 values give 20 bins.
                    nBins = data.Length / 5;
                    histData = HistogramData(ref data, nBins);
                }
                else
                {
                    nBins = data.Length / 5;
                    histData = HistogramData(ref data, ArrayMin(ref data), ArrayMax(ref data), nBins);
                }


                // Generate estimated data
                histEstimated = Generate(ref data, nBins, distribution, parameters);
                Normalise(ref histData, ref histEstimated);
            }
            catch
            {
                histData = null;
                histEstimated = null;
            }
        }

        /// <summary>
        /// Generate a specified number of data points that should fit the given distribution
        /// with the given parameter values
        /// </summary>
        /// <param name="data">Original data set</param>
        /// <param name="bins">How many bins should be generated</param>
        /// <param name="distribution">estimating distribution</param>
        /// <param name="parameters">parameters of the estimating distribution</param>
        /// <returns>returns an array of the specified length that when graphed, should fit the
        /// parameter "data". E.g. call it yData and this should be the histogram of some sort of curve.
        /// yData should then approximately match this curve.</returns>
        public float[] Generate(ref float[] data, int bins, IDistribution distribution, DistributionParameters parameters)
        {
            float[] yEstimated = new float[bins];

            try
            {
                if (distribution is IDiscreteDistribution)
                {
                    for (int i = 0; i < bins; i++)
                    {
                        yEstimated[i] = (distribution as IDiscreteDistribution).GenerateNext(i, parameters);
                    }
                }
                else
                {
                    // The range is the exact data min and max, as the data histogram uses, so
                    // the bin edges match between the two.
                    float max = ArrayMax(ref data);
                    float min = ArrayMin(ref data);

                    for (int i = 0; i < bins; i++)
                    {
                        // Evaluates the density at each bin centre. With min 0, max 10 and 5 bins:
                        // t = 1, 3, 5, 7, 9.
                        float t = min + ((float)i + 0.5f) * (max - min) / (float)bins;

                        yEstimated[i] = (distribution as IContinuousDistribution).GenerateNext(t, parameters);
                    }
                }
            }
            catch
            {
            }

            return yEstimated;
        }

        /// <summary>
        /// Useless function for the uiltimate goal of the GUI
        /// </summary>
        /// <param name="bins"></param>
        /// <param name="distribution"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public float[] Generate(int bins, IDistribution distribution, DistributionParameters parameters)
        {
            float[] data = new float[bins];
            try
            {
                if (distribution is IDiscreteDistribution)
                {
                    for (int i = 0; i < bins; i++)
                    {
                        data[i] = (distribution as IDiscreteDistribution).GenerateNext(i, parameters);
                    }
                }
                else
                {
                    for (int i = 0; i < bins; i++)
                    {
                        // The continuous case is evaluated at integer points 0..bins-1, not over a
                        // data range.
                        data[i] = (distribution as IContinuousDistribution).GenerateNext(i, parameters);
                    }
                }
            }
            catch
            {
            }
            return data;
        }

        /// <summary>
        /// Generate a specified number of bins with a given min and max allowed value and sum up the number of data points that
        /// fall into each bin.
        /// Ex data: [0,1,1,2,3,4,4,5]
        /// would be:
        /// bins = [1,2,1,1,2,1]
        /// plot of bins = 
        /// x
        /// x   x
        /// x xxx 
        /// _________
        /// 012345
        /// </summary>
        /// <param name="data">Data set to be sorted into bins</param>
        /// <param name="min">the lower bounds of the value of data points</param>
        /// <param name="max">the maximum value of data points</param>
        /// <param name="nBins">the number of bins to generate</param>
        /// <returns>returns the list of data binned corresponding to the original data.</returns>
        public float[] HistogramData(ref float[] data, float min, float max, int nBins)
        {
            List<float> bins = new List<float>();

            // Bins are half-open [lo, hi), except the last bin, which also includes max.
            float increment = (max - min) / nBins;
            for (int i = 1; i < nBins + 1; i++)
            {
                int count = 0;
                // One pass over the data per bin, so the cost is nBins * data.Length.
                for (int j = 0; j < data.Length; j++)
                {
                    if (data[j] >= min + (i - 1) * increment && (data[j] < min + i * increment || (i == nBins && data[j] <= max)))
                    {
                        count++;
                    }
                }
                bins.Add(count);
            }
            return bins.ToArray();
        }


        /// <summary>
        /// Generates the number of data points that have the lowest values.
        /// Ex: 
        /// Generate 10 bins with the data.
        /// Data=[10.3,10.3,9.4,10.1,10.3,9.9,10.2,11.3,2.7,12.4,13.1]
        /// bins[0] = 10 because there are 10 integer numbers between 0 and 10.
        /// 
        /// The function rounds the numbers to the nearest integer to easily
        /// compare the numbers.
        /// 
        /// Only use with a lot of data. float data is normalized with the lowest
        /// greater than zero number. If there is a zero data, it will be in the
        /// first data bin.
        /// </summary>
        /// <param name="data">original data used to fill the bins </param>
        /// <param name="nBins">number of bins wanted</param>
        /// <returns>the binned histogram</returns>
        public float[] HistogramData(ref float[] data, int nBins)
        {
            List<float> bins = new List<float>();

            float[] newData = new float[data.Length];
            // Starts at 1, so the divisor never exceeds 1. Data whose smallest nonzero magnitude
            // is above 1 is not rescaled.
            float minVal = 1;
            
            // normalized to next lowest number above 0 (assuming 1 not in data)
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] != 0)
                {
                    minVal = Math.Min(minVal, Math.Abs(data[i]));
                }
            }
        
            //Normalize the data and then round it.
            for (int i = 0; i < data.Length; i++)
            {
                newData[i] = data[i] / minVal;
                // After rounding, only values that land exactly on 0..nBins-1 are counted.
                // Negative or larger values drop out of the histogram.
                newData[i] = (float)Math.Round(newData[i], 0);
            }

            for(int i=0; i < nBins; i++)
            {
                int count = 0;

                for(int j = 0; j < data.Length; j++)
                {
                    if(newData[j] == i)
                    {
                        count++;
                    }
                }

                bins.Add(count);
            }

            return bins.ToArray();
        }

        /// <summary>
        /// This function finds all the object in the GUI that can be used to estimate the probablity distributions.
        /// </summary>
        /// <returns> A list of the datatype for object that are used to estimate probablity distribution</returns>
        public List<Type> GetDistributionsList()
        {
            List<Type> distributionList = new List<Type>();

            try
            {
                // Get the executing assembly
                Assembly thisAssembly = Assembly.GetExecutingAssembly();

                // Go through each type in the assembly and find the ones that have a 
                // ProbabilityDistribution -Attribute
                foreach (Type type in thisAssembly.GetTypes())
                {
                    // Matches the exact attribute type only. Subclasses of the attribute are not
                    // recognised.
                    foreach (Attribute attribute in type.GetCustomAttributes(true))
                    {
                        if (attribute.GetType() == typeof(ProbabilityDistributionAttribute))
                        {
                            distributionList.Add(type);
                        }
                    }
                }
            }
            catch
            {
                // something wrong, no dice.
            }

            return distributionList;
        }

        /// <summary>
        /// This function finds all the object in the GUI that can be used to display the parameters used 
        /// to estimate the probablity distributions.
        /// </summary>
        /// <returns> A list of the datatype for object that are used to estimate probablity distribution</returns>
        public List<Type> GetDistributionParametersList()
        {
            List<Type> distributionList = new List<Type>();

            try
            {
                // Get the executing assembly
                Assembly thisAssembly = Assembly.GetExecutingAssembly();

                // Go through each type in the assembly and find the ones that have a 
                // ProbabilityDistributionParameters -Attribute
                foreach (Type t in thisAssembly.GetTypes())
                {
                    foreach (Attribute a in t.GetCustomAttributes(true))
                    {
                        if (a.GetType() == typeof(ProbabilityDistributionParametersAttribute))
                        {
                            distributionList.Add(t);
                        }
                    }
                }
            }
            catch
            {
                // something wrong, no dice.
            }

            return distributionList;
        }


        public void Normalise(ref float[] yData, ref float[] yEstimated)
        {
            // Scales the estimate so its peak equals the data peak. A zero estimate peak makes the
            // factor infinite or NaN.
            float intensityScalar = (ArrayMax(ref yData) / ArrayMax(ref yEstimated));
            // Loops over yData's length, so yEstimated must be at least that long.
            for (int i = 0; i < yData.Length; i++)
            {
                yEstimated[i] = yEstimated[i] * intensityScalar;
            }
        }

        #endregion

        #region algorithms
        /// <summary>
        /// Tweak the coefficient values in order to improve the fit.
        /// </summary>
        /// <param name="tweakPercent">the amount to be tweaked</param>
        private void TweakCoefficients(double tweakPercent)
        {
        }

        /// <summary>
        /// Find Pearson coefficient for two datasets.
        /// </summary>
        /// <remarks>
        /// Based on:
        /// Numerical Recipes
        /// </remarks>
        /// <param name="x">the first dataset</param>
        /// <param name="y">the second dataset</param>
        /// <returns>the coefficient of correlation (or -1 if it is not a number)</returns>
        private float PearsonCoefficient(ref float[] x, ref float[] y)
        {
            float pearsonCoeff = 0;
            try
            {

                System.Diagnostics.Debug.Assert(x != null && y != null);
                System.Diagnostics.Debug.Assert(x.Length != 0 && x.Length == y.Length);
                UInt32 numberPoints = (uint)x.Length;	// number of points in x and y
                UInt32 i;								// loop counter

                float mean_x = ProbabilityHelperFunctions.Mean( ref x);
                float mean_y = ProbabilityHelperFunctions.Mean( ref y);

                float sumxy = 0.0f;

                // This check comes after the means are computed, so empty input reaches Mean
                // first.
                if (numberPoints <= 1)				// can't calculate pearson if only 1 point!
                {
                    // done -- return.
                    return pearsonCoeff;
                }

                for (i = 0; i < numberPoints; i++)		// for each point...
                {
                    // take the xy cross product & sum it up
                    sumxy += (x[i] - mean_x) * (y[i] - mean_y);
                }
                // Sample (n-1) form of the correlation. It matches only if StandardDeviation uses
                // the same n-1 divisor. Constant data gives 0/0, which becomes NaN and is mapped
                // to -1.
                pearsonCoeff = sumxy / ((numberPoints - 1) * ProbabilityHelperFunctions.StandardDeviation(ref x) * ProbabilityHelperFunctions.StandardDeviation(ref y));
                // return Pearson coefficient
                if (float.IsNaN(pearsonCoeff))
                {
                        pearsonCoeff = -1;
                }
            }
            catch
            {
            }

            return pearsonCoeff;			

        }


        /// <summary>
        /// Returns the maximum value in the given array
        /// </summary>
        /// <param name="array">the array to be searched</param>
        /// <returns>the maximum value in the given array</returns>
        public float ArrayMax(ref float[] array)
        {
            // Throws on an empty array, since element 0 is read unconditionally.
            float max = array[0];
            for (int i = 1; i < array.Length; i++) max = Math.Max(max, array[i]);
            return max;
        }

        /// <summary>
        /// Returns the minimum value in the given array
        /// </summary>
        /// <param name="array">the array to be searched</param>
        /// <returns>the minumum value in the given array</returns>
        public float ArrayMin(ref float[] array)
        {
            float min = array[0];
            for (int i = 1; i < array.Length; i++) min = Math.Min(min, array[i]);
            return min;

        }
        #endregion
    }
}
