using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the InSightDecision for the FSM system, determining whether any character is within sight in the finite state machine (FSM) hierarchy.
  /// </summary>
  [System.Serializable]
  public class InSightDecision : Decision {
    /// <summary>
    /// Checks if any character is within sight by examining the closest characters and calculating the distance to them.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    /// <returns>Returns true if any character is within sight, otherwise false.</returns>
    public override unsafe bool Decide(Frame f, Character* character) {
      // Checks if any character is within sight
      bool inSight = CheckIfInSight(f, character);

      // Returns `true` if any character is within sight, false otherwise.
      return inSight;
    }

    /// <summary>
    /// This will first identify the closest character, then calculate the distance between the character and the identified entity. If the calculated distance is less than 100,
    /// the entity is considered to be within sight of the character.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    private unsafe bool CheckIfInSight(Frame f, Character* character) {
      // Find the closest character and calculate the direction towards it
      FP distance;
      // The distance out value is only meaningful when a character was found.
      Character* enemy = FSMHelper.GetClosestCharacter(f, character, out distance);

      // With no other character the state machine reports nothing in sight instead of
      // dereferencing null.
      if (enemy == null)
        return false;

      // If the closest character is within 100 units, return true
      if (distance < 100)
        return true;
      else
        return false;
    }
  }
}
