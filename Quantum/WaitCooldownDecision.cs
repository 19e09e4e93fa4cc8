using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the WaitCooldownDecision for the FSM system, which decides whether the waiting period has ended in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public class WaitCooldownDecision : Decision {
    /// <summary>
    /// Evaluates if the waiting period is still ongoing.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the waiting period is active, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Checks if all abilities are on cooldown
      bool inCooldown = CheckIfInCooldown(f, character);

      // Returns `true` if all abilities are on cooldown and false if at least there is an ability off cooldown
      return inCooldown;
    }

    /// <summary>
    /// Determines if the character are in the ability cooldown period by examining the status of all the character's ability sockets. The cooldown is considered active if all of the ability sockets have a cooldown time
    /// that is greater than 0.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the character is in the ability cooldown period, otherwise false.</returns>
    private unsafe bool CheckIfInCooldown(Frame f, Character* character) {
      // Checks the same four sockets AttackAction draws from.
      for (int i = 0; i < character->Abilities.AbilitySocketsSize; i++) {
        var ability = character->Abilities.AbilitySockets[i];
        // One ready socket is enough to end the wait; a cooldown of exactly zero counts as ready.
        if (ability->CooldownTimeLeft <= FP._0) {
          return false;
        }
      }
      return true;
    }
  }
}
