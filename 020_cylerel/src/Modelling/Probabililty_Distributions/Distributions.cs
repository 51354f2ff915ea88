/*
 * Declares probability distribution contracts: a shared interface for estimating parameters from
 * data and generating random values, extended by continuous and discrete variants whose
 * GenerateNext takes a float or an int point. DistributionType lists five families.
 */
namespace cylerel.Modelling.Probabililty_Distributions
  {
  public enum DistributionType
    {
    Beta,
    Binomial,
    Gamma,
    Gauss,
    Poisson
    }

  /// <summary>
  /// Fitting continuous distributions
  /// </summary>
  public interface IContinuousDistribution:IDistribution
    {
    float GenerateNext(float x,DistributionParameters parameters);
    }
  /// <summary>
  /// Fitting discrete distributions
  /// </summary>
  public interface IDiscreteDistribution: IDistribution
    {
    float GenerateNext(int x,DistributionParameters parameters);
    }


  public interface IDistribution
    {
    DistributionType DistributionType { get; }
    /// <summary>
    /// Because parameters is an out argument, every implementation must assign it before returning.
    /// </summary>
    void Estimate(ref float[] data, out DistributionParameters parameters);
    float[] GenerateRandom(int numPoints, DistributionParameters parameters);
    float GenerateNextRandom(DistributionParameters parameters);
    float NextInterval(float frequency, DistributionParameters parameters);
    }
  }
