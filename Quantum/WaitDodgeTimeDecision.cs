using Photon.Deterministic;
using Quantum.Collections;

namespace Quantum {
  /// <summary>
  /// This class defines the WaitDodgeTimeDecision for the FSM system, which decides whether the dodging period has ended in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public class WaitDodgeTimeDecision : Decision {
    /// <summary>
    /// Evaluates if the dodging period is still ongoing.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the dodging period is active, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Checks if the character is still dodging
      bool isDodging = CheckIfDodging(f, character);

      // Returns `true` if the character is still dodging, false otherwise
      return isDodging;
    }

    /// <summary>
    /// Determine if the dodging time is up based on DodgeTime step counter.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the character is still dodging, otherwise false.</returns>
    private unsafe bool CheckIfDodging(Frame f, Character* character) {
      // Zero still counts as dodging, so the dodge ends only once DodgeTime becomes negative.
      return character->DodgeTime >= FP._0;
    }
  }
}
