using cylerel.Modelling.Curve_Fitting;

namespace cylerel.Modelling.Curve_Fitting
  {
  /// <summary>
  /// Type of function curve we are modelling
  /// </summary>
  public enum CurveType
    {
    /// <summary>
    /// Unknown is the default value, for a fit whose model is not yet chosen.
    /// </summary>
    Unknown,
    Weibull,
    Exponential,
    VaporPressure,
    Sinusoidal,
    Polynomial,
    Linear
    };

  /// <summary>
  /// Type of step to use when calculating derivative
  /// </summary>
  public enum DerivativeStepType
    {
    /// <summary>
    /// Relative steps scale with the size of the parameter; absolute steps are fixed.
    /// </summary>
    Relative,
    Absolute
    };

  /// <summary>
  /// Function delegate
  /// </summary>
  /// <returns></returns>
  public delegate double RegressionFunctionDelegate();

  /// <summary>
  /// Curve Fit interface for Weibull, Gamma and exponential Curve fitting.
  /// </summary>
  public interface ICurveFit
    {
    /// <summary>
    /// Parameters being solved for, as separate from the observed ones.
    /// </summary>
    Parameter[] RegressionParameters { set; get; }
    Parameter[] ObservedParameters { get; set; }
    /// <summary>
    /// The model function that the fit evaluates.
    /// </summary>
    RegressionFunctionDelegate RegressionDelegate { get; set; }
    /// <summary>
    /// Observed data points held in a two-dimensional array.
    /// </summary>
    double[,] Data { set; get; }
    /// <summary>
    /// Counts the data rows in use, which may be fewer than the array holds.
    /// </summary>
    int DataLength { set; get; }
    /// <summary>
    /// Set once the iterative fit stops.
    /// </summary>
    bool Finished { set; get; }
    CurveType CurveType { get; }
    }
  }
