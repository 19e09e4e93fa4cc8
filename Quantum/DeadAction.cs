using Photon.Deterministic;

namespace Quantum
{
  /// <summary>
  /// This class defines the DeadAction state for the FSM system, representing a dead state in the finite state machine (FSM) hierarchy.
  /// While in this state, the entity is deactivated, disabling its physics body and its navigation mesh agent.
  /// </summary>
  [System.Serializable]
  public class DeadAction : Action
  {
    /// <summary>
    /// Called when the DeadAction state is initiated. This method is left empty as no action is required when DeadAction state starts.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void BeginActing(Frame f, Character* character)
    {

    }

    /// <summary>
    /// Deactivate the character's physics and navigation main components and sends a death signal.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void Act(Frame f, Character* character)
    {
      // Disable the character's physics and navigation components.
      character->DynamicBody.Enabled = false;
      // Both the public flag and the internal _active field are cleared, so the agent stays
      // stopped whichever one the navigation code checks.
      character->NavMeshAgent.IsActive = false;
      character->NavMeshAgent._active = false;

      // Raised on every tick spent in this state, not just once; handlers must tolerate repeated
      // death signals for the same character.
      f.Signals.OnCharacterDeath(character);
    }
  }
}
