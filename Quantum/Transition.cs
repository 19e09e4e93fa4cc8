using System;

namespace Quantum {
  /// <summary>
  /// Serializable data only; State.CheckTransitions interprets a null link as "no change" for that
  /// outcome.
  /// </summary>
  [Serializable]
  public class Transition {
    /// <summary>
    /// The decision object used to determine which state to transition to.
    /// </summary>
    public DecisionLink decision;
    /// <summary>
    /// The state to transition to if the decision evaluates to true.
    /// </summary>
    public StateLink trueState;
    /// <summary>
    /// The state to transition to if the decision evaluates to false.
    /// </summary>
    public StateLink falseState;
  }
}
