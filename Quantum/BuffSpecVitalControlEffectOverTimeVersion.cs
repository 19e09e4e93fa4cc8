using Photon.Deterministic;
using System.Collections.Generic;

namespace Quantum {
  /// <summary>
  /// Represents abilities that heal or damage a character's vitals, changing them over time
  /// </summary>
  public abstract partial class VitalControlEffectOverTimeBuffSpec : BuffSpec {
    /// <summary>
    /// The type of vitals that the buff will be applied on.
    /// </summary>
    public StatName TargetVital;
    /// <summary>
    /// Defines whether the buff spec will be healing or damaging.
    /// </summary>
    public VitalControlType ControlType;
    /// <summary>
    /// Whether the buff should be performed in the first game tick the buff is applied or wait for the next tick.
    /// </summary>
    public bool ExecuteImmediate;
    /// <summary>
    /// The total amount of time that it will take to execute the buff's total effect.
    /// The tick value is the amount of time bt each instance of the tick's execution.
    /// </summary>
    public FP Tick;
    /// <summary>
    /// The static amount that will be applied.
    /// </summary>
    public FP StaticAmount;

    /// <summary>
    /// Applies the buff's values to targeted vital to be changed over time.
    /// </summary>
    /// <param name="baseStatistic">The buff's targeted Character's statistic.</param>
    /// <returns> Returns the combined values to compute the targeted Statistics.</returns>
    public abstract unsafe FP CalculateTotalValue(Statistic* baseStatistic);
    /// <summary>
    /// Effect-over-time objective, scheduled like BuffApplicationEffectOverTimerBuffSpec; the amount per tick is fixed here from the source's statistic.
    /// </summary>
    public override unsafe void AllocateBuffData(Frame f, Buff* buff) {
      buff->Fields.AffectedBuffObjective.ObjectiveType = BuffObjectiveType.EffectOverTime;
      Character* character = f.GetCharacter(buff->Source);

      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.ExecuteImmediate = ExecuteImmediate;
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.TotalTick = Tick;
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.TimesBetweenTicks = Duration / Tick;
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.AppliedTicks = 0;
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.ElapsedTime = 0;
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.AmountPerTick = CalculateTotalValue(&character->Statistic);
    }
    /// <summary>
    /// The larger amount per tick wins, the incoming one computed from its source's statistic; ties favour the incoming buff.
    /// </summary>
    public override unsafe bool IsSuperior(Frame f, Buff* orgBuff, BuffSpec comparisonBuffSpec, Character* comparisonBuffSpecSource) {
      // With a mismatched spec type the error is logged and the existing buff is kept.
      if (!(comparisonBuffSpec is VitalControlEffectOverTimeBuffSpec)) {
        Log.Error($"Cannot compare Buff {comparisonBuffSpec.Guid}({comparisonBuffSpec.GetType()}) with {Guid}({GetType()})");
        return true;
      }

      return orgBuff->AffectedBuffObjective.ObjectiveData.EffectOverTime.AmountPerTick > ((VitalControlEffectOverTimeBuffSpec)comparisonBuffSpec).CalculateTotalValue(&comparisonBuffSpecSource->Statistic);
    }
    /// <summary>
    /// Nothing happens on apply; the effect comes only from UpdateEffect.
    /// </summary>
    public override unsafe void ApplyToCharacter(Frame f, Buff* buff) {

    }
    /// <summary>
    /// Nothing to undo on removal, because ticks change vitals directly.
    /// </summary>
    public override unsafe void RemoveFromCharacter(Frame f, Buff* buff) {

    }
    /// <summary>
    /// Updates the effect of the buff's impact on the targeted character.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public override unsafe void UpdateEffect(Frame f, Buff* buff) {
      // AmountPerTick is read from the buff's objective data and scaled by stacks. Example: 4 per
      // tick with 2 stacks sends 8.
      FP value = buff->AffectedBuffObjective.ObjectiveData.EffectOverTime.AmountPerTick * buff->StackAmount;
      // Target and caster must both still resolve to characters for the signal.
      Character* character = f.GetCharacter(buff->Target);
      Character* casterCharacter = f.GetCharacter(buff->Source);

      // The same signal serves healing and damage; ControlType decides which.
      f.Signals.ControlVital(casterCharacter, character, TargetVital, ControlType, value, false, false);
      // Tells the view side which value was applied so it can show feedback.
      f.Events.OnEffectAppliedFromBuff(buff->EntityRef, value, buff->Source, buff->Target);
    }
  }

  /// <summary>
  /// Variant whose per-tick base value is computed from stats.
  /// </summary>
  [System.Serializable]
  /// <summary>
  /// Represents abilities that heal or damage a character's vitals based on their statistic's value, changing them over time.
  /// </summary>
  public class StatBasedVitalControlEffectOverTimeBuffSpec : VitalControlEffectOverTimeBuffSpec {
    /// <summary>
    /// Each entry adds its calculated value on top of StaticAmount.
    /// </summary>
    public List<StatBasedCalculation> ValueCalculation;
    /// <summary>
    /// An empty list returns StaticAmount alone.
    /// </summary>
    public override unsafe FP CalculateTotalValue(Statistic* baseStatistic)
    {
      // Example: StaticAmount 10 plus one additive entry on a stat of 40 with modulus 5 gives 55.
      FP value = StaticAmount;

      for (int i = 0; i < ValueCalculation.Count; i++) {
        value += ValueCalculation[i].CalculateValue(baseStatistic);
      }

      return value;
    }
  }

  /// <summary>
  /// Variant whose per-tick base value is computed from attributes.
  /// </summary>
  [System.Serializable]
  /// <summary>
  /// Represents abilities that heal or damage a character's vitals based on their attribute's value, changing them over time.
  /// </summary>
  public class AttributeBasedVitalControlEffectOverTimeBuffSpec : VitalControlEffectOverTimeBuffSpec
  {
    /// <summary>
    /// Each entry adds its calculated value on top of StaticAmount.
    /// </summary>
    public List<AttributeBasedCalculation> ValueCalculation;
    /// <summary>
    /// An empty list returns StaticAmount alone.
    /// </summary>
    public override unsafe FP CalculateTotalValue(Statistic* baseStatistic) {
      // Example: StaticAmount 10 plus one multiplicative entry on an attribute of 12 at 50% gives
      // 16.
      FP value = StaticAmount;

      for (int i = 0; i < ValueCalculation.Count; i++) {
        value += ValueCalculation[i].CalculateValue(baseStatistic);
      }

      return value;
    }
  }
}
