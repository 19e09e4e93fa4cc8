using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the DodgeAction state for the FSM system, representing the action of dodging in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public partial class DodgeAction : Action {
    /// <summary>
    /// Called when DodgeAction state is initiated. It resets the 'DodgeTime' field in the character's data to zero, effectively resetting any dodge action status.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void BeginActing(Frame f, Character* character) {
      // WaitDodgeTimeDecision treats DodgeTime of zero or more as still dodging, so resetting to
      // zero starts the dodge window.
      character->DodgeTime = 0;
    }

    /// <summary>
    /// The method that triggers the dodge movement of the character.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void Act(Frame f, Character* character) {
      // Dodge is defined in another part of this partial class and picks its destination from
      // ArenaEdgePositions.
      Dodge(f, character);
    }

    /// <summary>
    /// List of positions in the arena. The character will navigate towards one of these positions during this state.
    /// </summary>
    private FPVector2[] ArenaEdgePositions = new FPVector2[] {
      new FPVector2(0,   24),
      new FPVector2(24,  24),
      new FPVector2(24,  0),
      new FPVector2(24,  -24),
      new FPVector2(0,   -24),
      new FPVector2(-24, -24),
      new FPVector2(-24, 0),
      new FPVector2(-24, 24),
      new FPVector2(4, -4),
      new FPVector2(0, 0),
      new FPVector2(-4, 4)};
  }
}
