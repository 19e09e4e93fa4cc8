using Photon.Deterministic;

namespace Quantum {
    /// <summary>
  /// Class that represents the specifications of a buff in the game. Buffs are essentially temporary enhancements or detractions to character's abilities.
  /// This class encapsulates these buff's unique behaviours.
  /// </summary>
  [System.Serializable]
  public abstract class BuffSpec : AssetObject {
    /// <summary>
    /// Contains the type id of the buff, which can be used as a string identification for various buff operations across other systems.
    /// </summary>
    public string BuffTypeID;
    /// <summary>
    /// Specifies the influence type of the buff whether it should be displayed as positive or negative.
    /// This is to help the characters to understand whether the Buff will impact them positively or negatively.
    /// </summary>
    public InfluenceType InfluenceType;
    /// <summary>
    /// Defines whether the buff effect should be permanent or not.
    /// </summary>
    public bool IsPermanent;
    /// <summary>
    /// Indicates the length of time(measured in seconds) for which the buff would be applied if it isn't permanent.
    /// </summary>
    public FP Duration;
    /// <summary>
    /// Defines the strategy for stacking several instances of the same buff.
    /// </summary>
    public StackType StackType;
    /// <summary>
    /// Sets the maximum number of instances of the same buff that can stack together.
    /// </summary>
    public short MaxStack;
    /// <summary>
    /// Defines the default handling of the buff data.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public abstract unsafe void AllocateBuffData(Frame f, Buff* buff);
    /// <summary>
    /// Defines the behavior of the effects on buffs when the buff is put into effect.
    /// Used for immediate-use buffs.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public abstract unsafe void ApplyToCharacter(Frame f, Buff* buff);
    /// <summary>
    /// Defines the behaviour of removing the buff from the character.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public abstract unsafe void RemoveFromCharacter(Frame f, Buff* buff);
    /// <summary>
    /// Defines the behaviour of the effect on Character's while the buff is applied.
    /// Used for every game cycle as long as the Buff is applied.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public abstract unsafe void UpdateEffect(Frame f, Buff* buff);
    /// <summary>
    /// Defines the algorithm for calculating buff superiority to deal with when two buffs of the same type are applied.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="orgBuff">The active instance of this buff's data.</param>
    /// <param name="comparisonBuffSpec">The buff spec data for the buff instance that is put into comparison for validation.</param>
    /// <param name="comparisonBuffSpecSource">The source character of the comparison buff.</param>
    public abstract unsafe bool IsSuperior(Frame f, Buff* orgBuff, BuffSpec comparisonBuffSpec, Character* comparisonBuffSpecSource);
  }
}
