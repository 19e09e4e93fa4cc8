using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the LookAction state for the FSM system, representing a specific state in the finite state machine (FSM) hierarchy. This state is responsible for controlling the character's direction.
  /// </summary>
  [System.Serializable]
  public class LookAction : Action {
    /// <summary>
    /// Called when the LookAction action is initially performed. This method is left empty as there's no additional action required at the start of this state.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void BeginActing(Frame f, Character* character) {
      
    }

    /// <summary>
    /// When the LookAction action is being performed, the character's direction is adjusted to align with the closest character.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character"> The character's data.</param>
    public override unsafe void Act(Frame f, Character* character) {
      // Find the closest character and calculate the direction towards it
      FP distance;
      // Angle is measured from FPVector2.Up toward the closest character; with no other living
      // character the direction is kept.
      Character* closest = FSMHelper.GetClosestCharacter(f, character, out distance);
      if (closest != null)
        character->Transform2D.Rotation = FPVector2.RadiansSigned(FPVector2.Up, closest->Transform2D.Position - character->Transform2D.Position);
    }
  }
}
