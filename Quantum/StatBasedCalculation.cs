using Photon.Deterministic;
using System;

namespace Quantum
{
  /// <summary>
  /// This class extends the `StatisticCalculation` abstract class. It is used for calculations based on a statistic's value.
  /// </summary>
  [Serializable]
  public class StatBasedCalculation : StatisticCalculation
  {
    /// <summary>
    /// A member of this class is 'StatToUseCalculation', which is of the 'StatName' type.
    /// </summary>
    public StatName StatToUseCalculation;
    /// <summary>
    /// This class contains a implementation of "CalculateValue", which calculates the value based on the statistic type.
    /// </summary>
    /// <param name="statistic">The base statistic's data.</param>
    /// <returns>The calculated statistic value.</returns>
    public override unsafe FP CalculateValue(Statistic* statistic) {
      // Starts from zero, so the result depends only on the stat and modulus.
      FP value = 0;

      // Get the statistic value
      Stat* stat = statistic->BaseStats((int)StatToUseCalculation);

      // Modify the final value based on the calculation method
      if (method == CalculationMethod.Additive) {
        // Example: FinalValue 40 with modulus 5 gives 45.
        value += stat->FinalValue + modulus;
      } else {
        // Example: FinalValue 40 with modulus 25 gives 10, i.e. 25% of the stat.
        value += stat->FinalValue * modulus / FP._100;
      }

      // Callers such as the vital buffs sum this with StaticAmount.
      return value;
    }
  }
}
