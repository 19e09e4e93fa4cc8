using Photon.Deterministic;
using System;

namespace Quantum
{
  /// <summary>
  /// Same as StatBasedCalculation but reads a base attribute instead of a stat.
  /// </summary>
  [Serializable]
  public class AttributeBasedCalculation : StatisticCalculation
  {
    /// <summary>
    /// A member of this class is 'AttributeToUseCalculation', which is of the 'AttributeName' type.
    /// </summary>
    public AttributeName AttributeToUseCalculation;
    /// <summary>
    /// This class contains a implementation of "CalculateValue", which calculates the value based on the attribute type.
    /// </summary>
    /// <param name="statistic">The base statistic's data.</param>
    /// <returns>The calculated statistic value.</returns>
    public override unsafe FP CalculateValue(Statistic* statistic) {
      // Starts from zero, so the result depends only on the attribute and modulus.
      FP value = 0;

      // Get the attribute value
      Attribute* attribute = statistic->BaseAttributes((int)AttributeToUseCalculation);

      // Modify the final value based on the calculation method
      if (method == CalculationMethod.Additive) {
        // Example: FinalValue 12 with modulus 3 gives 15.
        value += attribute->FinalValue + modulus;
      } else {
        // Example: FinalValue 12 with modulus 50 gives 6.
        value += attribute->FinalValue * modulus / FP._100;
      }

      // Callers such as the vital buffs sum this with StaticAmount.
      return value;
    }
  }
}
