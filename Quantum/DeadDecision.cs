using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the DeadDecision for the FSM system, determining if the entity is dead.
  /// </summary>
  [System.Serializable]
  public class DeadDecision : Decision {
    /// <summary>
    /// Given a character, it evaluates whether the entity is dead. Returns true if the entity is dead, otherwise it returns false.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if the entity is dead, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Pure read of the flag; this decision never changes character state.
      return character->IsDead;
    }
  }
}
