/*
 * Declares the simulation's event contracts and the two collision records some of them carry. Each
 * ISignal interface has exactly one method, and each of those methods takes the Frame as its first
 * argument. The remaining arguments are pointers to the entity structs involved or by-value
 * payloads such as a BuffSpec, an InfluenceType or a collision record. Because entities arrive as
 * pointers, an implementation reads and writes the pointed-to struct in place rather than a copy.
 */
using System;
using Photon.Deterministic;

#pragma warning disable 1591

namespace Quantum {
  /// <summary>
  /// A body touching one of the map's static colliders.
  /// </summary>
  public unsafe struct StaticCollisionInfo {
    /// <summary>
    /// Every entity struct begins with an Entity header, so this pointer may belong to any entity
    /// kind. Reading Entity-&gt;_ref.Type tells which struct to cast it back to.
    /// </summary>
    public Entity*             Entity;
    public MapStaticCollider2D StaticData;
    public FPVector2           ContactPoint;
    public FPVector2           ContactNormal;
  }

  /// <summary>
  /// Two bodies touching each other.
  /// </summary>
  public unsafe struct DynamicCollisionInfo {
    /// <summary>
    /// Both pointers are Entity headers. Compare _ref.Type on each to learn which entity kinds
    /// collided before casting to Character*, Projectile* and so on.
    /// </summary>
    public Entity*   Entity;
    public Entity*   Other;
    public FPVector2 ContactPoint;
    public FPVector2 ContactNormal;
  }

  public unsafe interface ISignalUseAbility {
    /// <summary>
    /// abilityIndex selects one of the four AbilitySocketArray slots. That indexer does no range
    /// check, so values outside 0..3 address memory beyond the sockets.
    /// </summary>
    void UseAbility(Frame f, Int32 abilityIndex, Character* source, Character* target, FPVector2 targetPosition);
  }

  public unsafe interface ISignalOnCharacterInitialised {
    void OnCharacterInitialised(Frame f, Character* character);
  }

  public unsafe interface ISignalApplyBuff {
    void ApplyBuff(Frame f, BuffSpec buffSpec, FPVector2 buffPosition, Character* source, Character* target);
  }

  public unsafe interface ISignalOnBuffApplied {
    void OnBuffApplied(Frame f, Buff* buff, Character* target);
  }

  public unsafe interface ISignalRemoveBuff {
    void RemoveBuff(Frame f, Buff* buff, Character* target);
  }

  public unsafe interface ISignalRemoveBuffCheckStack {
    void RemoveBuffCheckStack(Frame f, Buff* buff, Character* target);
  }

  public unsafe interface ISignalRemoveBuffs {
    /// <summary>
    /// InfluenceType.Debuff and InfluenceType.Negative share the value 1, so an implementation
    /// receives the same argument for either name and cannot tell them apart.
    /// </summary>
    void RemoveBuffs(Frame f, InfluenceType type, Buff* sourceBuff, Character* target);
  }

  public unsafe interface ISignalRemoveBuffsCheckStack {
    void RemoveBuffsCheckStack(Frame f, InfluenceType type, Buff* sourceBuff, Character* target);
  }

  public unsafe interface ISignalOnBuffRemoved {
    void OnBuffRemoved(Frame f, Buff* buff, Character* target);
  }

  public unsafe interface ISignalRemoveAllBuffs {
    void RemoveAllBuffs(Frame f, Character* target);
  }

  public unsafe interface ISignalOnAllBuffRemoved {
    void OnAllBuffRemoved(Frame f, Character* target);
  }

  public unsafe interface ISignalControlVital {
    /// <summary>
    /// vitalName is a StatName, the enum whose eight values (0..7) index Statistic.BaseStats.
    /// controlType has only two values, Damage (0) and Heal (1), so a default-initialised
    /// controlType means Damage.
    /// </summary>
    void ControlVital(Frame f, Character* source, Character* target, StatName vitalName, VitalControlType controlType, FP valueToApply, Boolean isCritical, Boolean displayLocalOnly);
  }

  public unsafe interface ISignalOnCharacterDeath {
    void OnCharacterDeath(Frame f, Character* diedCharacter);
  }

  public unsafe interface ISignalOnAreaOfEffectCreated {
    void OnAreaOfEffectCreated(Frame f, AreaOfEffect* areaOfEffect);
  }

  public unsafe interface ISignalOnAreaOfEffectDestroy {
    void OnAreaOfEffectDestroy(Frame f, AreaOfEffect* areaOfEffect);
  }

  public unsafe interface ISignalOnProjectileCreated {
    void OnProjectileCreated(Frame f, Projectile* projectile);
  }

  public unsafe interface ISignalOnProjectileDestroy {
    void OnProjectileDestroy(Frame f, Projectile* projectile);
  }

  public unsafe interface ISignalOnCharacterCreated {
    void OnCharacterCreated(Frame f, Character* character);
  }

  public unsafe interface ISignalOnCharacterDestroy {
    void OnCharacterDestroy(Frame f, Character* character);
  }

  public unsafe interface ISignalOnBuffCreated {
    void OnBuffCreated(Frame f, Buff* buff);
  }

  public unsafe interface ISignalOnBuffDestroy {
    void OnBuffDestroy(Frame f, Buff* buff);
  }

  public unsafe interface ISignalOnCollisionDynamicCharacterProjectile {
    void OnCollisionDynamicCharacterProjectile(Frame f, Character* character, Projectile* projectile, DynamicCollisionInfo info);
  }

  public unsafe interface ISignalOnTriggerDynamicCharacterProjectile {
    void OnTriggerDynamicCharacterProjectile(Frame f, Character* character, Projectile* projectile, DynamicCollisionInfo info);
  }

  public unsafe interface ISignalOnPlayerDataSet {
    void OnPlayerDataSet(Frame f, PlayerRef player);
  }

  public unsafe interface ISignalOnEntityCreated {
    void OnEntityCreated(Frame f, Entity* entity);
  }

  public unsafe interface ISignalOnEntityDestroy {
    void OnEntityDestroy(Frame f, Entity* entity);
  }

  public unsafe interface ISignalOnCollisionStatic {
    /// <summary>
    /// The record is passed by value, so field changes inside the callee are not seen by the
    /// caller, while writes through its Entity pointer do land in the entity itself.
    /// </summary>
    void OnCollisionStatic(Frame f, StaticCollisionInfo info);
  }

  public unsafe interface ISignalOnCollisionDynamic {
    void OnCollisionDynamic(Frame f, DynamicCollisionInfo info);
  }

  public unsafe interface ISignalOnTriggerStatic {
    void OnTriggerStatic(Frame f, StaticCollisionInfo info);
  }

  public unsafe interface ISignalOnTriggerDynamic {
    void OnTriggerDynamic(Frame f, DynamicCollisionInfo info);
  }

  public unsafe interface ISignalOnNavMeshTargetReached {
    /// <summary>
    /// Agent and entity arrive as separate pointers. Character is the only entity struct here that
    /// embeds a NavMeshAgent, so the Entity header tells which character owns the agent.
    /// </summary>
    void OnNavMeshTargetReached(Frame f, NavMeshAgent* agent, Entity* entity);
  }
}
