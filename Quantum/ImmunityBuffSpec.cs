using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// Derived Buff Effect <see cref="BuffSpec"/> that signifies the buff-provides immunity towards debuffs from the game.
  /// </summary>
  [System.Serializable]
  public class ImmunityBuffSpec : BuffSpec {
    /// <summary>
    /// Indicates whether the buff has to clear existing debuffs.
    /// </summary>
    public bool clearDebuffs;
    /// <summary>
    /// Defines the Default BUFF data.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public override unsafe void AllocateBuffData(Frame f, Buff* buff) {
      // Persistent objective with elapsed time starting at zero.
      buff->Fields.AffectedBuffObjective.ObjectiveType = BuffObjectiveType.Persistant;
      buff->Fields.AffectedBuffObjective.ObjectiveData.Persistant.ElapsedTime = 0;
    }

    /// <summary>
    /// Debuffs are cleared before the flag is set.
    /// </summary>
    public override unsafe void ApplyToCharacter(Frame f, Buff* buff) {
      // Only negative-influence buffs are removed, and the current buff is passed along with the
      // target.
      if (clearDebuffs) {
        f.Signals.RemoveBuffs(InfluenceType.Negative, buff, f.GetCharacter(buff->Target));
      }
      Character* character = f.GetCharacter(buff->Target);
      // A single flag, not a counter: overlapping immunities share it.
      character->Statistic.IsImmuned = true;
    }

    public override unsafe void RemoveFromCharacter(Frame f, Buff* buff) {
      Character* character = f.GetCharacter(buff->Target);
      // When any one immunity is removed the flag is cleared, even if another immunity is still
      // active.
      character->Statistic.IsImmuned = false;
    }

    /// <summary>
    /// Immunity has no per-tick behaviour.
    /// </summary>
    public override unsafe void UpdateEffect(Frame f, Buff* buff) {
      
    }

    /// <summary>
    /// The longer configured duration wins; ties favour the incoming buff.
    /// </summary>
    public override unsafe bool IsSuperior(Frame f, Buff* orgBuff, BuffSpec comparisonBuffSpec, Character* comparisonBuffSpecSource) {
      // With a mismatched spec type the error is logged and the existing buff is kept.
      if (!(comparisonBuffSpec is ImmunityBuffSpec)) {
        Log.Error($"Cannot compare Buff {comparisonBuffSpec.Guid}({comparisonBuffSpec.GetType()}) with {Guid}({GetType()})");
        return true;
      }

      // Both durations are the configured values, so time already elapsed is not considered.
      return orgBuff->BuffSpec.Duration > comparisonBuffSpec.Duration;
    }
  }
}
