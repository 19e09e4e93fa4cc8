using Photon.Deterministic;
using Quantum.Collections;

namespace Quantum {
  /// <summary>
  /// This class defines the TooCloseDecision for the FSM system, determining whether any character is too close in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public partial class TooCloseDecision : Decision {
    /// <summary>
    /// Checks if any character is too close by evaluating the state of nearby characters.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if any character is too close, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Checks if any character is too close
      bool tooClose = CheckIfTooClose(f, character);

      // Returns `true` if any character is too close, false otherwise.
      return tooClose;
    }

    /// <summary>
    /// Checks if the closest living character is nearer than half of FSMHelper.ATTACKABLE_DISTANCE.
    /// </summary>
    private unsafe bool CheckIfTooClose(Frame f, Character* character) {
      FP distance;
      Character* enemy = FSMHelper.GetClosestCharacter(f, character, out distance);
      return enemy != null && distance < FSMHelper.ATTACKABLE_DISTANCE / 2;
    }
  }
}
