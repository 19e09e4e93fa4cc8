using Photon.Deterministic;

namespace Quantum {
  using System;
  using Photon.Deterministic;

  /// <summary>
  /// Represents states of a state machine that encapsulate the behavior of the game character.
  /// </summary>
  [System.Serializable]
  public class State : AssetObject {
    /// <summary>
    /// Holds the actions to be executed for this state. Each action controls an aspect of character's behavior while in this state.
    /// </summary>
    public ActionLink[] actions;
    /// <summary>
    /// Defines the transitions from this state to other states. Each transition is triggered by a decision making component.
    /// </summary>
    public Transition[] transitions;

    /// <summary>
    /// Called per frame. Executes the actions associated with this state and evaluates the transitions to check if it's time to switch off to a new state.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public unsafe void UpdateState(Frame f, Character* character) {
      // Execute the actions of this state each game tick
      DoActions(f, character);

      // Check if any transitions are ready to happen and if so, change character state
      CheckTransitions(f, character);
    }

    /// <summary>
    /// Execute all the actions dedicated to a particular state.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    private unsafe void DoActions(Frame f, Character* character) {
      // Actions run in array order each tick, before any transition is checked.
      for (int i = 0; i < actions.Length; i++) {
        actions[i].Instance.Act(f, character);
      }
    }

    /// <summary>
    /// Checks all transitions associated with the current state.
    /// This method checks each transition's decision using the character's data. If the decision is true, the FSM will transition to the true state of the transition.
    /// Otherwise, it will transition to the false state.
    /// </summary>
    /// <param name="f">The current game frame.</param>
    /// <param name="character">The character's data.</param>
    private unsafe void CheckTransitions(Frame f, Character* character) {
      // A state with no transitions is terminal: it keeps running its actions forever.
      if(transitions == null)
        return;

      // Every transition is evaluated, even after an earlier one changed state; a later transition
      // can override an earlier one on the same tick, and the last change wins.
      for (int i = 0; i < transitions.Length; i++) {
        // Perform the decision and store the result in a boolean
        bool result = transitions[i].decision.Instance.Decide(f, character);

        // Check the result of the decision
        if (result == true) {
          // If the decision returned 'true' and the 'trueState' is not null, change the character to the 'trueState'
          if (transitions[i].trueState.Instance != null) {
            // These transitions are evaluated on the state that was current at the start of the
            // tick, not on the newly entered state.
            StateMachinesManager.ChangeState(transitions[i].trueState, f, character);
          }
        } else {
          // If the decision returned 'false' and the 'falseState' is not null, change the character to the 'falseState'
          if (transitions[i].falseState.Instance != null) {
            // Null on either side means "stay"; a non-null falseState fires on every tick the
            // decision is false, re-entering that state each time.
            StateMachinesManager.ChangeState(transitions[i].falseState, f, character);
          }
        }
      }
    }

    /// <summary>
    /// Executes actions at the start of this state.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public unsafe void EnterState(Frame f, Character* character) {
      // BeginActing runs on every entry, including re-entry into the same state, so any reset it
      // does happens again.
      for (int i = 0; i < actions.Length; i++) {
        actions[i].Instance.BeginActing(f, character);
      }
    }
    
  }
}
