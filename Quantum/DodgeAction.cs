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
      // Dodge is defined below and picks its destination from ArenaEdgePositions.
      Dodge(f, character);
    }

    /// <summary>
    /// Seconds after which a dodge ends even if its edge position was not reached.
    /// </summary>
    private const int MAX_DODGE_TIME = 3;

    /// <summary>
    /// Runs to a random edge position picked on the dodge's first tick. DodgeTime counts the seconds spent and turns negative, ending the dodge,
    /// once the agent has arrived (it stops there) or MAX_DODGE_TIME has passed.
    /// </summary>
    private unsafe void Dodge(Frame f, Character* character) {
      if (character->DodgeTime == FP._0) {
        character->NavMeshAgent.SetTarget(ArenaEdgePositions[f.RNG->Next(0, ArenaEdgePositions.Length)]);
      }
      character->DodgeTime += f.DeltaTime;
      if (!character->NavMeshAgent._active || character->DodgeTime > MAX_DODGE_TIME) {
        character->DodgeTime = -1;
      }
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
