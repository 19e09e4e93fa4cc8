using Photon.Deterministic;
using System;

namespace Quantum {
  /// <summary>
  /// This class defines the InAttackRangeDecision for the FSM system, which decides whether any character is within attack range in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public partial class InAttackRangeDecision : Decision {
    /// <summary>
    /// Checks if any character is within attack range by checking the state of nearby characters.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if any character is within attack range, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Checks if any character is within attack range
      bool inAttackRange = CheckIfInAttackRange(f, character);

      // Returns `true` if any character is within attack range, false otherwise.
      return inAttackRange;
    }

    /// <summary>
    /// The closest living character is in attack range within FSMHelper.ATTACKABLE_DISTANCE, the range RevengeDecision also uses.
    /// </summary>
    private unsafe bool CheckIfInAttackRange(Frame f, Character* character) {
      FP distance;
      Character* enemy = FSMHelper.GetClosestCharacter(f, character, out distance);
      return enemy != null && distance <= FSMHelper.ATTACKABLE_DISTANCE;
    }
  }
}
