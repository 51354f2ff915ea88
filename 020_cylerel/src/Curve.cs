using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace cylerel
{
    namespace Modelling
    {
        namespace Curve_Fitting
        {
            [Serializable]
            public abstract class Regression : ICurveFit, IXmlSerializable
            {
                #region Instance Variables 

                /// <summary>
                /// A separate generator is kept per instance for the coefficient tweaks.
                /// </summary>
                private Random m_rand = new Random();

                // The parameters  regression subject too
                protected Parameter [] m_regressionParameters;

                // The observed parameters
                protected Parameter [] m_observedParameters;

                // The type of regression (ie. Linear, Polynomial, Reciprocal ...)
                protected CurveType m_type = CurveType.Unknown;

                // The regression function
                protected RegressionFunctionDelegate m_regressionFunction;

                // The dataset                     
                protected double [,] m_data;

                // The length of the dataset
                protected int m_dataLength;

                // Number of the parameters regression subject too
                protected int m_numRegressionParameters;

                // Number of parameters we're observing
                protected int m_numObservedParameters;

                // Chi-Squared value
                protected double m_chiSquare;

                // The epsilon value we stop when m_chiSquare == old_chiSquare +- m_chiSquareEpsilon
                protected double m_chiSquareEpsilon;

                // The number of iterations required to algorithmically solve regression
                protected int m_numIterations;

                // Whether we've finished regression. Calling Regress(double [,] data) sets m_finished to false
                protected bool m_finished;

                // Array of Coefficients
                protected double[] m_coefficients;

                #endregion

                #region Constructors 

                public Regression()
                {
                }

                public Regression(ref double[] dataX, ref double[] dataY)
                {
                    m_dataLength = dataX.Length;
                    m_data = Helper.MergeArrays(ref dataX,ref dataY);
                }
                #endregion		

                #region Properties 

                public double PearsonCoefficient
                {
                    get
                    {
                        return Statistics.PearsonCoefficient (this);
                    }
                }


                #endregion

                public abstract Regression Regress(ref double[] dataX,ref double[] dataY);

                private void TweakCoefficients(ref double [] tweaks)
                {
                    System.Diagnostics.Debug.Assert (tweaks.Length == m_coefficients.Length, "Incorrect number of coeffs to tweak. It has to match the number of regression parameters." );
                    for (int i=0;i<tweaks.Length;i++)
                    {
                        // Each tweak replaces the value of the matching regression parameter. The
                        // coefficients cached in m_coefficients stay as they are, so later tweaks
                        // always start from the values captured when Finished was set.
                        this.RegressionParameters [i].Value=tweaks [i];
                    }
                }
    
                private void TweakCoefficients(double tweakPercent)
                {
                    double [] tweaks = new double [m_coefficients.Length];

                    // If there's no tweak to do, then there's no tweak to do
                    if (tweakPercent==0)
                    {
                        for (int i=0;i< tweaks.Length;i++)
                        {
                            tweaks[i]=m_coefficients[i];
                        }
                    }
                    else
                    {
                        tweakPercent = DSP.MathUtils.Clamp ((float) tweakPercent, 0, 100);

                        if (this is PolynomialModel)
                        {
                            // This lets up change our polynomial of a variable degree in an element-dependent manner. Instead 
                            // of using +-tweakPercent (which can differ from curve to curve) we can use a degreeTweak;. Because
                            // the earlier coefficients have more influence over the polynomial shape, we weight their tweak more
                            // than those of the later coefficients. Because of the inequal influence, we often get a smoother result.

                            double degreeTweak = (2 * m_rand.NextDouble() - 1) * tweakPercent / 100;

                            // A very important part of this algorithm is that we must never flip the sign convention of the leading coefficient
                            // else we diverge massively from the original plot. So if we find the index of the largest number
                            // we'll skip it and not change the sign of it.
                            int largestCoeff = Helper.IndexOfMax (ref m_coefficients,1);

                            for (int i=0;i<tweaks.Length ;i++)
                            {
                                // Once the loop reaches the index chosen by IndexOfMax, a negative
                                // factor becomes positive. From that index onward the multiplier
                                // is 1 + i*|degreeTweak|.
                                if (degreeTweak<0 && i==largestCoeff)
                                {
                                    degreeTweak *= -1;
                                }

                                tweaks[i]=(1 + i * degreeTweak) * m_coefficients[i];
                            }
                        }
                        else
                        {
                            for (int i=0;i< tweaks.Length;i++)
                            {
                                // For models other than polynomials, each coefficient gets its own
                                // independent random factor within ±tweakPercent%.
                                double multiplier = (2 * m_rand.NextDouble() - 1) * tweakPercent / 100;
                                tweaks[i] = (1 + multiplier) * m_coefficients[i];
                            }
                        }
                    }
                    TweakCoefficients (ref tweaks);
                }

                public void TweakRandom (double minusPercent, double plusPercent)
                {
                    System.Random rand = new System.Random ();
                    double percent = rand.NextDouble ();
                    // percent is uniform on [minusPercent, plusPercent). For example, minusPercent
                    // -5 and plusPercent 10 give values between -5 and 10.
                    percent *= plusPercent - minusPercent;
                    percent += minusPercent;

                    TweakCoefficients (percent);
                }

                public void ApplyVariation(double[] calculatedY, double variation)
                {
                    // The parameters are changed first, and then the fitted curve is recomputed
                    // from them into calculatedY.
                    TweakCoefficients (variation);
                    FittedCurve (calculatedY);
                }

                public void FittedCurve(double [] calculatedY)
                {
                    Helper.CalculateFitted (this, calculatedY);
                }

                public void FittedCurve (float [] xPoints, float[] calculatedY)
                {
                    Helper.CalculateFitted (this, xPoints, calculatedY);
                }

                public void FittedValue (float xPoint, ref float yPoint)
                {
                    Helper.CalculateFitted (this, xPoint, ref yPoint);
                }

                public override string ToString()
                {
                    return base.ToString();
                }

                #region Accessors

                public bool Finished 
                { 
                    get {return m_finished;}
                    set 
                    {
                        // do something with this coefficients
                        m_coefficients = new double[m_regressionParameters.Length];

                        for (int i=0;i<m_coefficients.Length;i++)
                        {
                            if (m_regressionParameters[i]!=null)
                            {
                                m_coefficients[i] = m_regressionParameters[i].Value;
                            }
                        }

                        m_finished=value;
                    }
                }


                public CurveType CurveType
                {
                    get {return m_type;}
                    set {m_type=value;}
                }

                public int DataLength
                {
                    get {return m_dataLength;}
                    set {m_dataLength=value;}
                }

                public Parameter [] RegressionParameters
                {
                    get{return m_regressionParameters;}
                    set{m_regressionParameters = value;}
                }

                public Parameter [] ObservedParameters
                {
                    get{return m_observedParameters;}
                    set{m_observedParameters = value;}
                }

                public RegressionFunctionDelegate RegressionDelegate
                {
                    get {return m_regressionFunction;}
                    set {m_regressionFunction=value;}
                }

                public double [,] Data
                {
                    get {return m_data;}
                    set {m_data=value;}
                }

    #endregion

                #region IXmlSerializable Members

                public System.Xml.Schema.XmlSchema GetSchema()
                {
                    // The IXmlSerializable contract expects null from GetSchema.
                    return null;
                }

                /// <summary>
                /// Reads the coefficients (attributes P0, P1, ...) that WriteXml writes, into a
                /// model of the same kind and size, and moves past the element.
                /// </summary>
                public void ReadXml(System.Xml.XmlReader reader)
                {
                    for (int i = 0; i < m_regressionParameters.Length; i++)
                    {
                        string value = reader["P" + i];
                        if (value != null)
                            m_regressionParameters[i] = new Parameter(XmlConvert.ToDouble(value));
                    }
                    Finished = true;
                    reader.Skip();
                }

                public void WriteXml(System.Xml.XmlWriter writer)
                {
                    writer.WriteAttributeString("type", GetType().ToString());
                    for (int i = 0; i < m_regressionParameters.Length; i++)
                    {
                        if (m_regressionParameters[i] != null)
                            writer.WriteAttributeString("P" + i, XmlConvert.ToString(m_regressionParameters[i].Value));
                    }
                }

                #endregion
            }

            [RegressionModel ("Linear Model")]
            public class LinearModel : Regression
            {
                #region Constructors 

                public LinearModel() : base()
                {
                    CurveType = CurveType.Linear;

                    m_numObservedParameters = 1;

                    // There's only two knowns we need to know here, the y-intercept and the slope
                    m_numRegressionParameters = 2;

                    // The model is y = a + b*x. Parameter 0 is the intercept and parameter 1 is
                    // the slope, which Regress fills in. The delegate depends on the Parameter
                    // conversions to double.
                    m_regressionFunction = new RegressionFunctionDelegate ( delegate() {return (double) RegressionParameters[0] + 
                              (double) RegressionParameters[1] * (double) ObservedParameters[0];});

                    m_regressionParameters = new Parameter [m_numRegressionParameters];
                    m_observedParameters = new Parameter[m_numObservedParameters];
                    
                    for (int i=0;i<m_numObservedParameters;i++)
                    {
                        m_observedParameters[i] = new Parameter();
                    }
                }
                #endregion

                #region ICurveFit Members

                #endregion

                #region Regression Members

                public override Regression Regress(ref double [] dataX,ref double [] dataY)
                {
                    // A new call to Regress replaces the dataset. After the merge, row 0 holds x
                    // and row 1 holds y.
                    m_dataLength = dataX.Length;
                    m_data = Helper.MergeArrays (ref dataX, ref dataY);

                    // we're basically trying to calculate the y-intercept (c) and gradient (m)
                    double sumX = 0, sumY = 0, sumXY = 0, sumXsq = 0;
                    for (int i=0;i<m_dataLength;i++)
                    {
                        sumX += m_data[0,i];
                        sumY += m_data[1,i];
                        sumXsq += m_data[0,i] * m_data[0,i];
                        sumXY += m_data[0,i] * m_data[1,i];
                    }

                    // This is the determinant of the least-squares normal equations. It is 0 when
                    // there are fewer than two points or when all x values are equal.
                    double denum = m_dataLength * sumXsq - sumX * sumX;

                    // In case the shoddy PC tries to divide by zero, lets set it to something else
                    if (denum != 0)
                    {
                        m_regressionParameters[0] = new Parameter ((sumY * sumXsq - sumX * sumXY) / denum);
                        m_regressionParameters[1] = new Parameter ((m_dataLength * sumXY - sumX * sumY) / denum);
                    }
                    else
                    {
                        // When the fit is degenerate, both the intercept and the slope are set to
                        // 0 instead of raising an error.
                        m_regressionParameters[0]=new Parameter(0);
                        m_regressionParameters[1]=new Parameter(0);
                    }
                    
                    // Setting Finished captures the new intercept and slope as the coefficients
                    // that the tweak methods later start from.
                    Finished = true;
                    return this;
                }
                

                #endregion

                public override string ToString()
                {
                    return "Linearl Model: y = a + b*x";
                }
            }
        }
    }
}
