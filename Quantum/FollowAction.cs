using Photon.Deterministic;
using Quantum.Collections;

namespace Quantum {
  /// <summary>
  /// This class defines the FollowAction state for the FSM system, representing the action of chasing a character in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public partial class FollowAction : Action {
    /// <summary>
    /// Called when the FollowAction state is initially entered, this method is left empty as there's no additional action required at the start of this state.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void BeginActing(Frame f, Character* character) {
      
    }

    /// <summary>
    /// As the FollowAction action is active, it invokes the 'Chase' method to handle the action of chasing a character.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void Act(Frame f, Character* character) {
      // Chase is defined below.
      Chase(f, character);
    }

    /// <summary>
    /// Aims the nav agent at the closest character every NavMeshUpdateRatio seconds, and at once when the agent has stopped.
    /// </summary>
    private unsafe void Chase(Frame f, Character* character) {
      if (character->NavMeshTimeCounter >= character->NavMeshUpdateRatio || !character->NavMeshAgent._active) {
        FP distance;
        // Like LookAction, with no other living character the agent keeps its target.
        Character* closest = FSMHelper.GetClosestCharacter(f, character, out distance);
        if (closest != null)
          character->NavMeshAgent.SetTarget(closest->Transform2D.Position);
        character->NavMeshTimeCounter = 0;
      }
    }

  }
}
