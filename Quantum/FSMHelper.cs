using Photon.Deterministic;

namespace Quantum
{
  public static partial class FSMHelper {
    /// <summary>
    /// Calculates the distance between the given character to another character.
    /// </summary>
    /// <param name="characterA">The character from whom distance is calculated.</param>
    /// <param name="characterB">The other character to which the distance is calculated.</param>
    /// <returns>Returns the distance between the given character to another character.</returns>
    public static unsafe FP Distance(Character* characterA, Character* characterB) {
      // Straight-line distance between positions; navmesh paths and obstacles are ignored.
      return FPVector2.Distance(characterA->Transform2D.Position, characterB->Transform2D.Position);
    }

    /// <summary>
    /// A mutable static, so changing it at runtime changes revenge range for every character in
    /// every frame.
    /// </summary>
    public static FP ATTACKABLE_DISTANCE = FP._8;

    /// <summary>
    /// Finds the nearest other character that is not dead, or null (with distance zero) when there is none.
    /// </summary>
    public static unsafe Character* GetClosestCharacter(Frame f, Character* character, out FP distance) {
      Character* closest = null;
      distance = 0;
      var iterator = f.GetAllCharacters();
      while (iterator.Next()) {
        Character* other = iterator.Current;
        if (other == character || other->IsDead)
          continue;
        FP otherDistance = Distance(character, other);
        if (closest == null || otherDistance < distance) {
          closest = other;
          distance = otherDistance;
        }
      }
      return closest;
    }
  }
}
