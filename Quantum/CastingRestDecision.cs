using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the CastingRestDecision for the FSM system, which decides whether the casting rest period has ended in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public class CastingRestDecision : Decision {
    /// <summary>
    /// Evaluates if the casting rest period is still ongoing.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the casting rest period is active, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Checks if the cooldown is in effect
      bool inCooldown = CheckIfInCooldown(f, character);

      // Returns `true` if the character is in the cooldown period and false if the cooldown is over
      return inCooldown;
    }

    /// <summary>
    /// Determines if the character is in the ability cooldown period by examining the status of the character's casting delay timer. The cooldown is considered active if the timer value is greater than or equal to zero,
    /// and inactive if the timer value is below zero.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the character is in the ability cooldown period, otherwise false.</returns>
    private unsafe bool CheckIfInCooldown(Frame f, Character* character) {
      // Zero counts as still resting; the rest ends only once CastDelay drops below zero, so a
      // timer that stops at zero would keep the character here.
      return character->CastDelay >= FP._0;
    }
  }
}
