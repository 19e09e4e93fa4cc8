using Photon.Deterministic;
using System;
using System.Collections.Generic;

namespace Quantum {
  /// <summary>
  /// Class representing a buff that seeks to apply new buffs to targets over time.
  /// </summary>
  [System.Serializable]
  public class BuffApplicationEffectOverTimerBuffSpec : BuffSpec {
    /// <summary>
    /// List holding references to the buffs that will be applied to targets
    /// </summary>
    public List<BuffSpecLink> buffToApply;
    /// <summary>
    /// Whether the effect should be performed in the first game tick that the buff is applied or wait for the next tick.
    /// </summary>
    public bool ExecuteImmediate;
    /// <summary>
    /// Total amount of time that it will take for the effect to be executed, the tick value is the 
    /// amount of time between each instance of the execution of the tick.
    /// </summary>
    public FP Tick;

    /// <summary>
    /// Defines the Default BUFF data, which establishes the base behavior of this buff type before the effect is executed.
    /// Uses EffectOverTime Objective Type
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public override unsafe void AllocateBuffData(Frame f, Buff* buff) {
      // Effect-over-time objective: the buff system drives UpdateEffect on a tick schedule.
      buff->Fields.AffectedBuffObjective.ObjectiveType = BuffObjectiveType.EffectOverTime;

      // Controls whether the first application happens on the tick the buff is created.
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.ExecuteImmediate = ExecuteImmediate;
      // TotalTick stores the Tick value itself.
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.TotalTick = Tick;
      // Duration divided by Tick; a Tick of zero makes this division invalid. Example: Duration 6
      // with Tick 2 gives 3.
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.TimesBetweenTicks = Duration / Tick;
      // Starts with no ticks applied and no time elapsed.
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.AppliedTicks = 0;
      buff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.ElapsedTime = 0;
    }
    /// <summary>
    /// No effect on apply; buffs are granted only from UpdateEffect.
    /// </summary>
    public override unsafe void ApplyToCharacter(Frame f, Buff* buff) {

    }
    /// <summary>
    /// Nothing to undo; buffs granted earlier follow their own lifetimes.
    /// </summary>
    public override unsafe void RemoveFromCharacter(Frame f, Buff* buff) {

    }
    /// <summary>
    /// Determines validation of superiority of this buff over another inputed buff.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="orgBuff">The original buff instance.</param>
    /// <param name="comparisonBuffSpec">The spec of the buff to compare to.</param>
    /// <param name="comparisonBuffSpecSource">The source of the buff to compare to.</param>
    /// <returns>Returns true if the base buff is superior, false otherwise.</returns>
    public override unsafe bool IsSuperior(Frame f, Buff* orgBuff, BuffSpec comparisonBuffSpec, Character* comparisonBuffSpecSource) {
      // With a mismatched spec type the error is logged and the existing buff is kept.
      if (!(comparisonBuffSpec is BuffApplicationEffectOverTimerBuffSpec))
      {
        Log.Error($"Cannot compare Buff {comparisonBuffSpec.Guid}({comparisonBuffSpec.GetType()}) with {Guid}({GetType()})");
        return true;
      }

      // The longer configured duration wins; ties favour the incoming buff. Elapsed time is
      // ignored.
      return orgBuff->BuffSpec.Duration > comparisonBuffSpec.Duration;
    }

    /// <summary>
    /// Each tick applies every listed buff to the target at the target's current position.
    /// </summary>
    public override unsafe void UpdateEffect(Frame f, Buff* buff) {
      Character* character = f.GetCharacter(buff->Target);
      Character* casterCharacter = f.GetCharacter(buff->Source);

      // Order follows the list, so an earlier buff is applied before later ones in the same tick.
      for (int i = 0; i < buffToApply.Count; i++) {
        // Each buff is applied with the original caster as its source, so superiority checks see
        // that caster.
        f.Signals.ApplyBuff(buffToApply[i], character->Transform2D.Position, casterCharacter, character);
        // One event per applied buff, with value zero because no vital amount is involved.
        f.Events.OnEffectAppliedFromBuff(buff->EntityRef, 0, buff->Source, buff->Target);
      }
    }
  }
}
