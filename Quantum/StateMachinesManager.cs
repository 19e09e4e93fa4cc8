using Photon.Deterministic;

namespace Quantum
{
  /// <summary>
  /// Stateless helper; all FSM state lives in the character's FSM component.
  /// </summary>
  public static class StateMachinesManager {

    /// <summary>
    /// Method to update the state machine for a particular entity. It retrieves the current state of the character and updates it, applying any relevant actions and potentially switching states.
    /// </summary>
    /// <param name="f">The current game frame.</param>
    /// <param name="character">The character's data.</param>
    public static unsafe void UpdateStateMachine(Frame f, Character* character) {
      // Decisions evaluated inside this update may call ChangeState, so the state that runs next
      // tick can differ from the one updated here.
      character->FSM.CurrentState.UpdateState(f, character);
    }

    /// <summary>
    /// Function to handle the transition from one state to another within the FSM. It begins the new state's logic and updates the character's current state.
    /// </summary>
    /// <param name="nextState">The next state to transition to.</param>
    /// <param name="f">The current game frame.</param>
    /// <param name="character">The character's data.</param>
    public static unsafe void ChangeState(StateLink nextState, Frame f, Character* character) {
      // The new state's BeginActing runs before CurrentState is switched, so entry actions still
      // see the old state as current.
      nextState.Instance.EnterState(f, character);
      character->FSM.CurrentState = nextState;
    }

  }
}
