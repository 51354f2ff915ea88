namespace cylerel.Modelling.Curve_Fitting
  {
  /// <summary>
  /// LU decomposition result status
  /// </summary>
  public enum LUDecompositionResultStatus
    {
    /// <summary>
    /// LinearlyDependent means the matrix is singular and cannot be solved by LU.
    /// </summary>
    OK,
    LinearlyDependent
    }

    /// <summary>
    /// Decomposition methods currently implemented
    /// </summary>
  public enum Decomposition
    {
    /// <summary>
    /// Picks the solver used for the normal equations.
    /// </summary>
    LUDecomposition,
    SingularValueDecomposition
    };

  }
