using Photon.Deterministic;

namespace Quantum
{
  /// <summary>
  /// Sequential layout with 4-byte packing keeps field order and size fixed for the deterministic
  /// engine.
  /// </summary>
  [System.Serializable]
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
  public struct Spawner
  {
    /// <summary>
    /// The type of the spawner.
    /// </summary>
    public SpawnType SpawnType;
    /// <summary>
    /// The position of the spawner.
    /// </summary>
    public FPVector2 SpawnPosition;
    /// <summary>
    /// The rotation of the spawner.
    /// </summary>
    public FP SpawnRotation;
    /// <summary>
    /// The status of the spawner.
    /// </summary>
    public bool IsActive;
    /// <summary>
    /// The reference to the characters specifications.
    /// </summary>
    private AssetRefCharacterSpec _CharacterSpec;
    /// <summary>
    /// Gets and sets the character specifications.
    /// </summary>
    public CharacterSpec CharacterSpec {
      // Resolves the asset reference on every access.
      get => _CharacterSpec.Asset;
      // Replaces the stored reference with the reference to the given asset.
      set => _CharacterSpec.Asset = value;
    }
    /// <summary>
    /// Gets the hash code of the object.
    /// </summary>
    public override int GetHashCode() {
      // Wraparound on overflow is intended for hashing, so unchecked stops an overflow exception.
      unchecked {
        // Only IsActive and the spec reference feed the hash; spawners that differ only in type,
        // position or rotation hash the same.
        var hashCode = 71;
        hashCode = (hashCode * 31) + IsActive.GetHashCode();
        hashCode = (hashCode * 31) + _CharacterSpec.GetHashCode();
        return hashCode;
      }
    }
  }
}
