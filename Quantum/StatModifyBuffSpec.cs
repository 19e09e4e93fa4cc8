using Photon.Deterministic;
using System.Collections.Generic;

namespace Quantum {
  /// <summary>
  /// A type of buff that changes the values of some base attributes or statistics. Inherits from <see cref="BuffSpec"/>.
  /// </summary>
  [System.Serializable]
  public partial class StatModifyBuffSpec : BuffSpec {
    /// <summary>
    /// Compared by IsSuperior; a higher weight wins, and an equal weight also counts as superior.
    /// </summary>
    public short BuffWeight;
    /// <summary>
    /// List of stats that the buff specification can modify using a static value.
    /// </summary>
    public List<StatData> StatFlatModifiers;
    /// <summary>
    /// List of stats that the buff specification can modify using a percentage value.
    /// </summary>
    public List<StatData> StatPercentageModifiers;
    /// <summary>
    ///  List of attributes that the buff specification can modify using a static value.
    /// </summary>
    public List<AttributeData> AttributeFlatModifiers;
    /// <summary>
    ///  List of attributes that the buff specification can modify using a percentage value.
    /// </summary>
    public List<AttributeData> AttributePercentageModifiers;

    /// <summary>
    /// Defines the Default BUFF data of this buff type.
    /// In the case of the <see cref="StatModifyBuffSpec"/>, this uses the persistent objective type.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public override unsafe void AllocateBuffData(Frame f, Buff* buff) {
      // Persistent objective: the buff only tracks elapsed time and has no tick schedule.
      buff->Fields.AffectedBuffObjective.ObjectiveType = BuffObjectiveType.Persistant;
      // Elapsed time starts at zero for every new buff instance.
      buff->Fields.AffectedBuffObjective.ObjectiveData.Persistant.ElapsedTime = 0;
    }

    /// <summary>
    /// Adds the buff's modifiers, times its stacks, to the target's statistic.
    /// </summary>
    public override unsafe void ApplyToCharacter(Frame f, Buff* buff) {
      ApplyBuffValues(buff, &f.GetCharacter(buff->Target)->Statistic, false);
    }

    /// <summary>
    /// Takes the buff's modifiers, times its stacks, back off the target's statistic.
    /// </summary>
    public override unsafe void RemoveFromCharacter(Frame f, Buff* buff) {
      ApplyBuffValues(buff, &f.GetCharacter(buff->Target)->Statistic, true);
    }

    /// <summary>
    /// Calculates buff effect based on buff status and then modifies the victim's character stats and attributes.
    /// </summary>
    /// <param name="buff">Represents instance of the buff to be applied.</param>
    /// <param name="targetStatistic">Represents stats and attributes of the target's character.</param>
    /// <param name="isRemoval">Indicates if the effect has to be removed or not.</param>
    private unsafe void ApplyBuffValues(Buff* buff, Statistic* targetStatistic, bool isRemoval) {
      // All four loops follow one pattern: amount = BaseValue × StackAmount, negated on removal
      // and again for negative influence.
      for (int i = 0; i < StatFlatModifiers.Count; i++) {
        StatData buffStatData = StatFlatModifiers[i];
        // Removal must run with the same StackAmount as application, or the modifier totals drift.
        // Example: BaseValue 5 with 3 stacks adds 15, and removal subtracts 15.
        FP modifyAmount = isRemoval ? -buffStatData.BaseValue * buff->StackAmount : buffStatData.BaseValue * buff->StackAmount;
        // A negative-influence buff flips the sign, so a debuff with BaseValue 5 subtracts 5 per
        // stack.
        targetStatistic->BaseStats((int)buffStatData.StatName)->TotalFlatModifier += InfluenceType == InfluenceType.Positive ? modifyAmount : -modifyAmount;
      }
      // Same sign rules, applied to the percentage modifier total.
      for (int i = 0; i < StatPercentageModifiers.Count; i++) {
        StatData buffStatData = StatPercentageModifiers[i];
        FP modifyAmount = isRemoval ? -buffStatData.BaseValue * buff->StackAmount : buffStatData.BaseValue * buff->StackAmount;
        targetStatistic->BaseStats((int)buffStatData.StatName)->TotalPercentageModifier += InfluenceType == InfluenceType.Positive ? modifyAmount : -modifyAmount;
      }
      // Same scheme for attribute flat modifiers.
      for (int i = 0; i < AttributeFlatModifiers.Count; i++) {
        AttributeData buffAttributeData = AttributeFlatModifiers[i];
        FP modifyAmount = isRemoval ? -buffAttributeData.BaseValue * buff->StackAmount : buffAttributeData.BaseValue * buff->StackAmount;
        targetStatistic->BaseAttributes((int)buffAttributeData.AttributeName)->TotalFlatModifier += InfluenceType == InfluenceType.Positive ? modifyAmount : -modifyAmount;
      }
      // Same scheme for attribute percentage modifiers.
      for (int i = 0; i < AttributePercentageModifiers.Count; i++) {
        AttributeData buffAttributeData = AttributePercentageModifiers[i];
        FP modifyAmount = isRemoval ? -buffAttributeData.BaseValue * buff->StackAmount : buffAttributeData.BaseValue * buff->StackAmount;
        targetStatistic->BaseAttributes((int)buffAttributeData.AttributeName)->TotalPercentageModifier += InfluenceType == InfluenceType.Positive ? modifyAmount : -modifyAmount;
      }
    }

    /// <summary>
    /// Determines if a new buff is more powerful than another one based on a weight attribute from its spec.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="orgBuff">The original buff instance.</param>
    /// <param name="comparisonBuffSpec">The spec of the buff to compare to.</param>
    /// <param name="comparisonBuffSpecSource">The source of the buff to compare to.</param>
    public override unsafe bool IsSuperior(Frame f, Buff* orgBuff, BuffSpec comparisonBuffSpec, Character* comparisonBuffSpecSource) {
      // With a mismatched spec type the error is logged and the existing buff is kept as superior.
      if (!(comparisonBuffSpec is StatModifyBuffSpec)) {
        Log.Error($"Cannot compare Buff {comparisonBuffSpec.Guid}({comparisonBuffSpec.GetType()}) with {Guid}({GetType()})");
        return true;
      }

      // Ties favour this spec, because >= is used.
      return BuffWeight >= ((StatModifyBuffSpec)comparisonBuffSpec).BuffWeight;
    }

    /// <summary>
    /// Defines the algorithm for updating the effect that defines the behaviour of the effect on Character's while the buff is applied.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="buff">The active instance of this buff's data.</param>
    public override unsafe void UpdateEffect(Frame f, Buff* buff) {
      
    }
  }
}
