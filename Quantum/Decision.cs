using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// Provides the basic template for making decisions in the FSM system. It includes an abstract function `Decide`, returning a boolean value that determines
  /// a character's state or behavior in the FSM.
  /// </summary>
  [System.Serializable]
  public abstract class Decision : AssetObject {
    /// <summary>
    /// An abstract function for character-related decision making in the FSM system. Each decision in the FSM system overrides this function to implement
    /// its own specific decision logic for given characters.
    /// </summary>
    /// <param name="f">The current game frame.</param>
    /// <param name="character">A character's data.</param>
    /// <returns>The result of the decision making.</returns>
    public abstract unsafe bool Decide(Frame f, Character* character);
  }
}
