using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the RevengeDecision for the FSM system, determining whether the character has last hit target in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public class RevengeDecision : Decision {
    /// <summary>
    /// Checks if there is a last hit target to which the character can seek to revenge.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if there is a last hit target, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Checks if there is revengable target
      bool inRevenge = CheckIfRevengable(f, character);

      // Returns `true` if there is revengable target, false otherwise.
      return inRevenge;
    }

    /// <summary>
    /// Checks if the character has last hit target to which the character can seek to revenge.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if there is a last hit target, otherwise false.</returns>
    private unsafe bool CheckIfRevengable(Frame f, Character* character) {
      if (character->LastHitTarget != EntityRefCharacter.None) {
        // Assumes the stored reference still resolves to a character; the dead flag is checked
        // rather than entity existence.
        Character* target = f.GetCharacter(character->LastHitTarget);
        // A target that died or moved beyond ATTACKABLE_DISTANCE (8 units) ends the revenge and is
        // forgotten.
        if (target->IsDead || FSMHelper.Distance(character, target) > FSMHelper.ATTACKABLE_DISTANCE) {
          // Clear last hit target if it is not revengable
          character->LastHitTarget = EntityRefCharacter.None;
          // Clearing here has a side effect: AttackAction falls back to the closest character on
          // its next cast.
          return false;
        }
        return true;
      }
      return false;
    }
  }
}
