namespace Quantum {
    /// <summary>
  /// This class defines the WaitAction state for the FSM system, which represents a wait state in the finite state machine (FSM) hierarchy.
  /// When the character is not moving, the navigation mesh is disabled, and the character becomes stationary.
  /// </summary>
  [System.Serializable]
  public class WaitAction : Action {
    /// <summary>
    /// Called when the WaitAction state is first entered, this method disables the navigation mesh agent to halt the character's movement.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void BeginActing(Frame f, Character* character) {

      // Only the internal _active flag is cleared; IsActive is left as it was, unlike in
      // DeadAction.
      character->NavMeshAgent._active = false;

    }

    /// <summary>
    /// Called while the character is waiting. This method is left empty as there's no specific action required while waiting.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void Act(Frame f, Character* character) {
      
    }
  }
}
