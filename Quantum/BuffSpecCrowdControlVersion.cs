using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// Represents buffs that act as crowd-control abilities. Inherits from <see cref="BuffSpec"/>.
  /// </summary>
  public abstract class CrowdControlBuffSpec : BuffSpec {
    /// <summary>
    /// Defines the Default BUFF data, which establishes the base behavior of this buff type before the effect is executed.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public override unsafe void AllocateBuffData(Frame f, Buff* buff) {
      // Persistent objective: no tick schedule, just elapsed time.
      buff->Fields.AffectedBuffObjective.ObjectiveType = BuffObjectiveType.Persistant;
      // Elapsed time starts at zero for every new buff instance.
      buff->Fields.AffectedBuffObjective.ObjectiveData.Persistant.ElapsedTime = 0;
    }
  }

  /// <summary>
  /// Represents the Stunned version of the crowd-control abilities.
  /// </summary>
  [System.Serializable]
  public class StunCrowdControlBuffSpec : CrowdControlBuffSpec {
    /// <summary>
    /// Each stun instance is counted, so overlapping stuns nest.
    /// </summary>
    public override unsafe void ApplyToCharacter(Frame f, Buff* buff) {
      Character* character = f.GetCharacter(buff->Target);
      // WaitCrowdControl blocks the character while this counter is above zero.
      character->Statistic.StunDebuffs++;
    }

    /// <summary>
    /// Must pair with ApplyToCharacter exactly once, or the counter stays raised or goes negative.
    /// </summary>
    public override unsafe void RemoveFromCharacter(Frame f, Buff* buff) {
      Character* character = f.GetCharacter(buff->Target);
      // Reduces the stun count by one; the character stays stunned while other stuns remain.
      character->Statistic.StunDebuffs--;

    }
    /// <summary>
    /// Compares the remaining time of the existing buff with the full duration of the incoming one.
    /// </summary>
    public override unsafe bool IsSuperior(Frame f, Buff* orgBuff, BuffSpec comparisonBuffSpec, Character* comparisonBuffSpecSource) {
      // With a mismatched spec type the error is logged and the existing stun is kept.
      if (!(comparisonBuffSpec is StunCrowdControlBuffSpec)) {
        Log.Error($"Cannot compare Buff {comparisonBuffSpec.Guid}({comparisonBuffSpec.GetType()}) with {Guid}({GetType()})");
        return true;
      }

      // Example: existing stun with 1 second left against an incoming 2-second stun returns false,
      // so the longer stun replaces it.
      return orgBuff->TimeLeft > comparisonBuffSpec.Duration;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public override unsafe void UpdateEffect(Frame f, Buff* buff) {
      
    }
  }

  /// <summary>
  /// Represents the knock-back version of the crowd-control abilities.
  /// </summary>
  [System.Serializable]
  public class KnockBackCrowdControlBuffSpec : CrowdControlBuffSpec {
    /// <summary>
    /// Power of the entity that pushes the victim.
    /// </summary>
    public FP knockBackForce;

    /// <summary>
    /// Control is taken away for the whole buff and velocity is zeroed before the push, so earlier
    /// motion does not add to it.
    /// </summary>
    public override unsafe void ApplyToCharacter(Frame f, Buff* buff) {
      // The knock-back direction comes from the buff's own position, not the caster's.
      Character* character = f.GetCharacter(buff->Target);

      // Cleared here, restored on removal; WaitCrowdControl reads this flag.
      character->Statistic.IsControlable = false;
      // Velocity is cleared so the push starts from rest.
      character->DynamicBody.Velocity = FPVector2.Zero;

      // Each point of Resistance cuts 1% of the force. Example: Resistance 30 gives 0.70.
      FP resistance = 1 - (character->Statistic.BaseStats((int)StatName.Resistance)->FinalValue * FP._0_01);
      // Floor of 20% means even very high resistance, such as 100, leaves a fifth of the push.
      if (resistance < FP._0_20) resistance = FP._0_20;

      // AI nav agents are stopped so pathing does not fight the impulse.
      if (character->IsAI) {
        // Only the internal flag is cleared, and removal does not set it back.
        character->NavMeshAgent._active = false;
      }

      // Direction points away from the buff's position; if the two positions coincide the
      // normalized vector has no length.
      FPVector2 impulse = ((character->Transform2D.Position - buff->Transform2D.Position).Normalized) * knockBackForce * resistance;
      character->DynamicBody.AddLinearImpulse(impulse);

    }

    /// <summary>
    /// Only IsControlable is restored on removal; a nav agent stopped on apply stays inactive here.
    /// </summary>
    public override unsafe void RemoveFromCharacter(Frame f, Buff* buff) {
      Character* character = f.GetCharacter(buff->Target);
      // A single flag, not a counter: when one knock-back is removed, control returns even if
      // another is still active.
      character->Statistic.IsControlable = true;

    }

    /// <summary>
    /// The push happens once on apply; there is no per-tick effect.
    /// </summary>
    public override unsafe void UpdateEffect(Frame f, Buff* buff) {
      
    }

    /// <summary>
    /// The stronger configured force wins; ties favour the incoming buff.
    /// </summary>
    public override unsafe bool IsSuperior(Frame f, Buff* orgBuff, BuffSpec comparisonBuffSpec, Character* comparisonBuffSpecSource) {
      // With a mismatched spec type the error is logged and the existing buff is kept.
      if (!(comparisonBuffSpec is KnockBackCrowdControlBuffSpec)) {
        Log.Error($"Cannot compare Buff {comparisonBuffSpec.Guid}({comparisonBuffSpec.GetType()}) with {Guid}({GetType()})");
        return true;
      }

      // Both casts depend on the type check above passing for the incoming spec and on orgBuff
      // holding a knock-back spec.
      return ((KnockBackCrowdControlBuffSpec)orgBuff->BuffSpec).knockBackForce > ((KnockBackCrowdControlBuffSpec)comparisonBuffSpec).knockBackForce;
    }
  }
}
