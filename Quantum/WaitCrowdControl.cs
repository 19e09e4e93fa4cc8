using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the WaitCrowdControl decision for the FSM system, which decides whether the crowd-control is done in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public class WaitCrowdControl : Decision {
    /// <summary>
    /// Evaluates if the character is unable to act.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the character is under crowd-control or in post casting delay, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Checks if the character are under crowd-control
      bool inCrowdControl = CheckIfInCrowdControl(f, character);

      // Returns `true` if the character is in crowd-control, false otherwise.
      return inCrowdControl;
    }

    /// <summary>
    /// Check if the character are under crowd-control.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the character is in crowd-control, otherwise false.</returns>
    private unsafe bool CheckIfInCrowdControl(Frame f, Character* character) {
      // Any of three conditions blocks acting: knock-back clears IsControlable, each active stun
      // adds one to StunDebuffs, and a positive post-cast delay remains.
      if ((character->Statistic.IsControlable == false || character->Statistic.StunDebuffs > 0) || character->Abilities.PostCastingDelayTimeLeft > FP._0) {
        return true;
      } else {
        return false;
      }

    }
  }
}
