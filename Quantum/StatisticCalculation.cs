using Photon.Deterministic;

namespace Quantum
{
  /// <summary>
  /// This abstract class describes the basic structure of a base value calculation in a statistics system. It includes a member for calculation method,
  /// which is an enum CalculationMethod with two possible values: Additive and Multiplicative.
  /// </summary>
  [System.Serializable]
  public abstract class StatisticCalculation {
    /// <summary>
    /// Selects how modulus combines with the source value in CalculateValue.
    /// </summary>
    public CalculationMethod method;
    /// <summary>
    /// Additive adds modulus; Multiplicative treats modulus as a percentage.
    /// </summary>
    public enum CalculationMethod {
      /// <summary>
      /// Result is the source value plus modulus.
      /// </summary>
      Additive,
      /// <summary>
      /// Result is the source value times modulus divided by 100.
      /// </summary>
      Multiplicative
    }
    /// <summary>
    /// A flat amount or a percentage, depending on method.
    /// </summary>
    public FP modulus;
    /// <summary>
    /// This is an abstract function defined in the base class that can be overridden in derived classes.
    /// It describes a contract for derived classes to implement a method that takes a statistics data object and returns its calculated value.
    /// </summary>
    /// <param name="statistic">the `Statistic` data object.</param>
    /// <returns>The calculated statistic value.</returns>
    public abstract unsafe FP CalculateValue(Statistic* statistic);
  }
}
