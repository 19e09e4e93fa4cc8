/*
 * Lays out the whole simulation state as fixed-size unmanaged structs: enums, typed entity
 * references, component structs, the four entity kinds, a global block and a slot table per entity
 * kind. Each entity struct opens with an Entity header that holds its reference and an active
 * flag, and the iterators scan the slots and yield only the active ones. Array-like members hand
 * out raw pointers into the containing struct rather than copies, so writes through them change
 * the state in place. The globals and the entity table are serialized as single raw byte blocks,
 * so their exact memory layout is their serialized form.
 */
using System;
using System.Runtime.CompilerServices;
using Photon.Deterministic;

#pragma warning disable 1591

namespace Quantum {

  /// <summary>
  ///    auto generated
  /// </summary>

  public enum GameState : Int32 { Connecting, Ready, StartDone, Gaming, GameOver, Completed }
  /// <summary>
  /// Has eight members (Hp = 0 through eCriticalMultiply = 7), matching StatArray's length of 8 and
  /// BaseStatsSize. Adding a member without growing the array would index past it.
  /// </summary>
  public enum StatName : Int32 { Hp, Mana, HpRegen, AttackPower, MoveSpeed, Resistance, eCriticalChance, eCriticalMultiply }
  /// <summary>
  /// Has three members, matching AttributeArray's length of 3 and BaseAttributesSize.
  /// </summary>
  public enum AttributeName : Int32 { Strength, Agility, Intelligence }
  /// <summary>
  /// Damage is 0, so a zero-initialised field reads as Damage.
  /// </summary>
  public enum VitalControlType : Int32 { Damage, Heal }
  /// <summary>
  /// Debuff is an alias of Negative (both 1). A switch cannot list both as separate cases, and
  /// ToString may print either name.
  /// </summary>
  public enum InfluenceType : Int32 { Positive, Negative, Debuff = Negative }
  public enum StackType : Int32 { Independent, Stackable, IndividuallySuperior, GeneralSuperior }
  /// <summary>
  /// Persistant is 0, so a default BuffObjective reports the Persistant member of ObjectiveData as
  /// the one in use.
  /// </summary>
  public enum BuffObjectiveType : Int32 { Persistant, EffectOverTime }
  /// <summary>
  /// Names that mean the same rule share one value.
  /// </summary>
  public enum AbilityTarget : Int32 { Self, Team, Opponent, All, SelfOrEnemy, Ally = Team, SelfOrFriend = Team, Enemy = Opponent, Trap = All }
  /// <summary>
  /// None is 0, so a zero-initialised reason means no failure.
  /// </summary>
  public enum AbilityFailedReason : Int32 { None, TargetReqired, OutOfRange, TargetNotMatch, UsingWrongVitalName, Cooldown, GlobalCooldown, NotEnoughResource, Casting, PostCastingDelay, CrowdControlled, Dead }
  public enum SpawnType : Int32 { Player, Powerup }
  /// <summary>
  /// AreaOfEffect is 0, so EntityRef.None and every default typed ref carry _type AreaOfEffect even
  /// though they name no entity.
  /// </summary>
  public enum EntityTypes : Int32 { AreaOfEffect, Projectile, Character, Buff }

  #region Entity refs

  /// <summary>
  /// A live ref has an even version (see Frame.InitGen); the default ref (version 0) never resolves.
  /// </summary>
  public struct EntityRef {
    /// <summary>
    /// Index, version and type make up the whole identity. No field points at the slot, so a ref
    /// stays a plain value that can be copied and serialized.
    /// </summary>
    public Int32 _index;
    public Int32 _version;
    public EntityTypes _type;
    public EntityTypes Type { get { return _type; } }
    /// <summary>
    /// Only the version is checked. A ref whose slot has since been reused still reports IsValid,
    /// so liveness must be confirmed against the slot's own header.
    /// </summary>
    public Boolean IsValid { get { return _version != 0; } }
    public static EntityRef None { get { return default(EntityRef); } }
    /// <summary>
    /// Compares _type as well as index and version, whereas the typed refs below ignore _type. Two
    /// refs can therefore differ here yet compare equal after casting to a typed ref.
    /// </summary>
    public static Boolean operator ==(EntityRef a, EntityRef b) { return a._index == b._index && a._version == b._version && a._type == b._type; }
    public static Boolean operator !=(EntityRef a, EntityRef b) { return !(a == b); }
    public Boolean Equals(EntityRef other) { return this == other; }
    public override Boolean Equals(Object obj) { return obj is EntityRef && this == (EntityRef)obj; }
    /// <summary>
    /// Combines all three fields to stay consistent with ==. For example, index 2, version 4 and
    /// type Character (2) give (2*31+4)*31+2 = 66*31+2 = 2048. Large values wrap around in the
    /// default unchecked context.
    /// </summary>
    public override Int32 GetHashCode() { return (_index * 31 + _version) * 31 + (Int32)_type; }
  }

  /// <summary>
  /// Has the same three fields as EntityRef, so both casts copy every field unchanged. The cast
  /// from EntityRef does not check _type, so casting a ref of another kind yields a typed ref that
  /// still carries the other _type.
  /// </summary>
  public struct EntityRefAreaOfEffect {
    public Int32 _index;
    public Int32 _version;
    public EntityTypes _type;
    public EntityTypes Type { get { return _type; } }
    public Boolean IsValid { get { return _version != 0; } }
    public static EntityRefAreaOfEffect None { get { return default(EntityRefAreaOfEffect); } }
    public static explicit operator EntityRef(EntityRefAreaOfEffect r) { return new EntityRef { _index = r._index, _version = r._version, _type = r._type }; }
    public static explicit operator EntityRefAreaOfEffect(EntityRef r) { return new EntityRefAreaOfEffect { _index = r._index, _version = r._version, _type = r._type }; }
    /// <summary>
    /// Ignores _type, so only index and version decide equality. GetHashCode uses the same two
    /// fields to match.
    /// </summary>
    public static Boolean operator ==(EntityRefAreaOfEffect a, EntityRefAreaOfEffect b) { return a._index == b._index && a._version == b._version; }
    public static Boolean operator !=(EntityRefAreaOfEffect a, EntityRefAreaOfEffect b) { return !(a == b); }
    public Boolean Equals(EntityRefAreaOfEffect other) { return this == other; }
    public override Boolean Equals(Object obj) { return obj is EntityRefAreaOfEffect && this == (EntityRefAreaOfEffect)obj; }
    /// <summary>
    /// index*31 + version. For example, index 3 and version 6 hash to 99.
    /// </summary>
    public override Int32 GetHashCode() { return _index * 31 + _version; }
  }

  /// <summary>
  /// Behaves like EntityRefAreaOfEffect: the casts copy all fields without a type check, and
  /// equality and hash use only index and version.
  /// </summary>
  public struct EntityRefProjectile {
    public Int32 _index;
    public Int32 _version;
    public EntityTypes _type;
    public EntityTypes Type { get { return _type; } }
    public Boolean IsValid { get { return _version != 0; } }
    public static EntityRefProjectile None { get { return default(EntityRefProjectile); } }
    public static explicit operator EntityRef(EntityRefProjectile r) { return new EntityRef { _index = r._index, _version = r._version, _type = r._type }; }
    public static explicit operator EntityRefProjectile(EntityRef r) { return new EntityRefProjectile { _index = r._index, _version = r._version, _type = r._type }; }
    public static Boolean operator ==(EntityRefProjectile a, EntityRefProjectile b) { return a._index == b._index && a._version == b._version; }
    public static Boolean operator !=(EntityRefProjectile a, EntityRefProjectile b) { return !(a == b); }
    public Boolean Equals(EntityRefProjectile other) { return this == other; }
    public override Boolean Equals(Object obj) { return obj is EntityRefProjectile && this == (EntityRefProjectile)obj; }
    public override Int32 GetHashCode() { return _index * 31 + _version; }
  }

  /// <summary>
  /// Behaves like EntityRefAreaOfEffect: the casts copy all fields without a type check, and
  /// equality and hash use only index and version.
  /// </summary>
  public struct EntityRefCharacter {
    public Int32 _index;
    public Int32 _version;
    public EntityTypes _type;
    public EntityTypes Type { get { return _type; } }
    public Boolean IsValid { get { return _version != 0; } }
    public static EntityRefCharacter None { get { return default(EntityRefCharacter); } }
    public static explicit operator EntityRef(EntityRefCharacter r) { return new EntityRef { _index = r._index, _version = r._version, _type = r._type }; }
    public static explicit operator EntityRefCharacter(EntityRef r) { return new EntityRefCharacter { _index = r._index, _version = r._version, _type = r._type }; }
    public static Boolean operator ==(EntityRefCharacter a, EntityRefCharacter b) { return a._index == b._index && a._version == b._version; }
    public static Boolean operator !=(EntityRefCharacter a, EntityRefCharacter b) { return !(a == b); }
    public Boolean Equals(EntityRefCharacter other) { return this == other; }
    public override Boolean Equals(Object obj) { return obj is EntityRefCharacter && this == (EntityRefCharacter)obj; }
    public override Int32 GetHashCode() { return _index * 31 + _version; }
  }

  /// <summary>
  /// Behaves like EntityRefAreaOfEffect: the casts copy all fields without a type check, and
  /// equality and hash use only index and version.
  /// </summary>
  public struct EntityRefBuff {
    public Int32 _index;
    public Int32 _version;
    public EntityTypes _type;
    public EntityTypes Type { get { return _type; } }
    public Boolean IsValid { get { return _version != 0; } }
    public static EntityRefBuff None { get { return default(EntityRefBuff); } }
    public static explicit operator EntityRef(EntityRefBuff r) { return new EntityRef { _index = r._index, _version = r._version, _type = r._type }; }
    public static explicit operator EntityRefBuff(EntityRef r) { return new EntityRefBuff { _index = r._index, _version = r._version, _type = r._type }; }
    public static Boolean operator ==(EntityRefBuff a, EntityRefBuff b) { return a._index == b._index && a._version == b._version; }
    public static Boolean operator !=(EntityRefBuff a, EntityRefBuff b) { return !(a == b); }
    public Boolean Equals(EntityRefBuff other) { return this == other; }
    public override Boolean Equals(Object obj) { return obj is EntityRefBuff && this == (EntityRefBuff)obj; }
    public override Int32 GetHashCode() { return _index * 31 + _version; }
  }

  /// <summary>
  /// The head of every entity struct, so an entity pointer casts to Entity*.
  /// </summary>
  public struct Entity {
    public EntityRef _ref;
    /// <summary>
    /// The flag the iterators test. A slot whose _active is false is skipped even if it still holds
    /// an old _ref.
    /// </summary>
    public Boolean _active;
    public EntityRef EntityRef { get { return _ref; } }
  }

  #endregion

  #region Components

  public struct Stat {
    public FP BaseValue;
    public FP FinalValue;
    public FP CurrentValue;
    public FP TotalFlatModifier;
    public FP TotalPercentageModifier;
    public Boolean IsVital;
  }

  public struct Attribute {
    public FP BaseValue;
    public FP FinalValue;
    public FP TotalFlatModifier;
    public FP TotalPercentageModifier;
  }

  /// <summary>
  /// The character's buffs as a doubly linked list through Buff.NextBuffRef / PrevBuffRef.
  /// </summary>
  public struct AppliedBuffs {
    public EntityRefBuff Head;
    public EntityRefBuff Tail;
    public Int32 Count;
  }

  /// <summary>
  /// Each InlineArray(N) struct holds N contiguous copies of its single field, indexed like an
  /// array. N must match the hard-coded sizes elsewhere: 8 for BaseStatsSize and
  /// AffectedTargetsSize, 3 for BaseAttributesSize, 5 for PlayerSpawnersSize, and 32, 64, 5 and 128
  /// for the iterator bounds.
  /// </summary>
  [InlineArray(8)] public struct StatArray { Stat _element; }
  [InlineArray(3)] public struct AttributeArray { Attribute _element; }
  [InlineArray(8)] public struct AffectedTargetArray { AffectedTarget _element; }
  [InlineArray(5)] public struct SpawnerArray { Spawner _element; }
  [InlineArray(5)] public struct InputArray { Input _element; }
  [InlineArray(32)] public struct AreaOfEffectArray { AreaOfEffect _element; }
  [InlineArray(64)] public struct ProjectileArray { Projectile _element; }
  [InlineArray(5)] public struct CharacterArray { Character _element; }
  [InlineArray(128)] public struct BuffArray { Buff _element; }

  /// <summary>
  /// Stats and attributes are indexed by (int)StatName / (int)AttributeName. The pointers point into
  /// this struct, wherever it lives.
  /// </summary>
  public unsafe struct Statistic {
    public EntityRefCharacter LastHitCharacter;
    public Int32 Team;
    private AssetRefCharacterStatistic _CharacterStatistic;
    public Int32 StunDebuffs;
    public Boolean IsControlable;
    public Boolean IsImmuned;
    public Boolean IsReflectable;
    public Int32 ReflectableCount;
    public FP ReflectionSpeed;
    public AppliedBuffs AppliedBuffs;
    private StatArray _BaseStats;
    private AttributeArray _BaseAttributes;
    public CharacterStatistic CharacterStatistic { get { return _CharacterStatistic.Asset; } set { _CharacterStatistic.Asset = value; } }
    /// <summary>
    /// Unsafe.AsPointer turns a reference to the element into a raw pointer without pinning. If the
    /// Statistic is a local copy, the pointer targets that copy, and writes through it never reach
    /// the entity.
    /// </summary>
    public Stat* BaseStats(Int32 i) { return (Stat*)Unsafe.AsPointer(ref _BaseStats[i]); }
    /// <summary>
    /// A constant that must stay equal to the StatArray length and the StatName count.
    /// </summary>
    public Int32 BaseStatsSize { get { return 8; } }
    public Attribute* BaseAttributes(Int32 i) { return (Attribute*)Unsafe.AsPointer(ref _BaseAttributes[i]); }
    /// <summary>
    /// A constant that must stay equal to the AttributeArray length and the AttributeName count.
    /// </summary>
    public Int32 BaseAttributesSize { get { return 3; } }
  }

  public struct AbilitySocket {
    private AssetRefAbilitySpec _AbilitySpec;
    public EntityRefCharacter Owner;
    public EntityRefCharacter CurrentTarget;
    public FPVector2 CurrentTargetPosition;
    public FP CooldownTimeLeft;
    public FP GlobalCooldownTimeLeft;
    public Int32 GlobalCooldownGroup;
    public Boolean IgnoreGlobalCooldown;
    public AbilitySpec AbilitySpec { get { return _AbilitySpec.Asset; } set { _AbilitySpec.Asset = value; } }
  }

  /// <summary>
  /// Four sockets; the indexer returns a pointer into this struct.
  /// </summary>
  public unsafe struct AbilitySocketArray {
    /// <summary>
    /// Four adjacent fields stand in for an array. A struct's fields default to sequential layout,
    /// so _1, _2 and _3 follow _0 in memory, which the indexer relies on.
    /// </summary>
    private AbilitySocket _0, _1, _2, _3;
    /// <summary>
    /// Pins _0 and returns p + i, so index 2 yields the address of _2. No range check is made, and
    /// the returned pointer outlives the fixed block, so it stays valid only while this struct is
    /// not moved.
    /// </summary>
    public AbilitySocket* this[Int32 i] { get { fixed (AbilitySocket* p = &_0) { return p + i; } } }
  }

  public struct Abilities {
    public AbilitySocketArray AbilitySockets;
    /// <summary>
    /// A constant that must stay equal to the four fields of AbilitySocketArray.
    /// </summary>
    public Int32 AbilitySocketsSize { get { return 4; } }
    public FP GlobalCooldown;
    public FP PostCastingDelayTimeLeft;
    public Boolean IsAvailable;
    public FP CastingTimeLeft;
    public Int32 CastingAbilityIndex;
  }

  public struct FSM {
    private AssetRefState _InitialState;
    private AssetRefState _CurrentState;
    public State InitialState { get { return _InitialState.Asset; } set { _InitialState.Asset = value; } }
    public State CurrentState { get { return _CurrentState.Asset; } set { _CurrentState.Asset = value; } }
  }

  public struct AffectedTarget {
    public EntityRefCharacter Target;
    public FP AffectedTimeElapsed;
  }

  public struct PersistantObjective {
    public FP ElapsedTime;
  }

  public struct EffectOverTimeObjective {
    public Boolean ExecuteImmediate;
    public FP TotalTick;
    public FP TimesBetweenTicks;
    public FP AppliedTicks;
    public FP ElapsedTime;
    public FP AmountPerTick;
  }

  /// <summary>
  /// BuffObjective.ObjectiveType says which of the two is in use.
  /// </summary>
  public struct ObjectiveData {
    /// <summary>
    /// Both objectives are stored side by side rather than overlapped. The struct is as large as
    /// both together, and the one not in use keeps whatever values it last held.
    /// </summary>
    public PersistantObjective Persistant;
    public EffectOverTimeObjective EffectOverTime;
  }

  public struct BuffObjective {
    public BuffObjectiveType ObjectiveType;
    public ObjectiveData ObjectiveData;
  }

  public struct FrameData {
    public FP TotalTick;
    public FP AppliedTicks;
    public FP ElapsedTime;
    public FP TimesBetweenTicks;
  }

  public unsafe struct ProjectileFields {
    public AssetRefAbilitySpec AbilitySpec;
    public EntityRefCharacter Source;
    public FPVector2 SpawnPosition;
    public FP LifeTime;
    public Int16 PenetratableCount;
    public FP DuplicateEffectDelay;
    public Int16 ReflectedCount;
    private AffectedTargetArray _AffectedTargets;
    /// <summary>
    /// Returns a raw pointer into _AffectedTargets, one of 8 slots. The same copy caveat as
    /// Statistic.BaseStats applies: called on a copy, it points into the copy.
    /// </summary>
    public AffectedTarget* AffectedTargets(Int32 i) { return (AffectedTarget*)Unsafe.AsPointer(ref _AffectedTargets[i]); }
    public Int32 AffectedTargetsSize { get { return 8; } }
  }

  public struct AreaOfEffectFields {
    public AssetRefAbilitySpec AbilitySpec;
    public AssetRefAbilityFormSpec AbilityFormSpec;
    public EntityRefCharacter Source;
    public FP LifeTime;
    public FP DelayTimeLeft;
    public FP Radius;
    public FrameData FrameData;
  }

  public struct BuffFields {
    public AssetRefBuffSpec BuffSpec;
    public EntityRefCharacter Source;
    public EntityRefCharacter Target;
    public Int16 StackAmount;
    public FP TimeLeft;
    public EntityRefBuff NextBuffRef;
    public EntityRefBuff PrevBuffRef;
    public BuffObjective AffectedBuffObjective;
  }

  #endregion

  #region Entities

  public unsafe struct Character {
    /// <summary>
    /// Must stay the first field: code that casts a Character* to Entity* reads _ref and _active at
    /// offset 0.
    /// </summary>
    public Entity _entity;
    public Transform2D Transform2D;
    public DynamicBody DynamicBody;
    public NavMeshAgent NavMeshAgent;
    public Prefab Prefab;
    public PlayerRef Player;
    public Boolean IsAI;
    public Int32 Team;
    public Int32 SpecIndex;
    public Int16 level;
    public Int16 point;
    private AssetRefCharacterSpec _CharacterSpec;
    public FSM FSM;
    public FP NavMeshUpdateRatio;
    public FP NavMeshTimeCounter;
    public FP CastDelay;
    public FP DodgeTime;
    public EntityRefCharacter LastHitTarget;
    public Boolean IsDead;
    public Int32 Kills;
    public FP TotalDamageDealt;
    public FP TotalDamageReveiced;
    public FP TotalHeals;
    public Statistic Statistic;
    public Abilities Abilities;
    public CharacterSpec CharacterSpec { get { return _CharacterSpec.Asset; } set { _CharacterSpec.Asset = value; } }
    /// <summary>
    /// Casts the header's untyped ref without checking _type, so the result is only meaningful
    /// while the header really belongs to a character.
    /// </summary>
    public EntityRefCharacter EntityRef { get { return (EntityRefCharacter)_entity._ref; } }
  }

  public unsafe struct Projectile {
    public Entity _entity;
    public Transform2D Transform2D;
    public DynamicBody DynamicBody;
    public Prefab Prefab;
    public ProjectileFields Fields;
    /// <summary>
    /// These properties forward to Fields. Called through a Projectile* (p-&gt;LifeTime = x), they
    /// update the entity in place; on a copied Projectile they update only the copy.
    /// </summary>
    public AbilitySpec AbilitySpec { get { return Fields.AbilitySpec.Asset; } set { Fields.AbilitySpec.Asset = value; } }
    public EntityRefCharacter Source { get { return Fields.Source; } set { Fields.Source = value; } }
    public FPVector2 SpawnPosition { get { return Fields.SpawnPosition; } set { Fields.SpawnPosition = value; } }
    public FP LifeTime { get { return Fields.LifeTime; } set { Fields.LifeTime = value; } }
    public Int16 PenetratableCount { get { return Fields.PenetratableCount; } set { Fields.PenetratableCount = value; } }
    public FP DuplicateEffectDelay { get { return Fields.DuplicateEffectDelay; } set { Fields.DuplicateEffectDelay = value; } }
    public Int16 ReflectedCount { get { return Fields.ReflectedCount; } set { Fields.ReflectedCount = value; } }
    /// <summary>
    /// Forwards to Fields.AffectedTargets, so the index range is 0..7 and the pointer lands inside
    /// this projectile's Fields.
    /// </summary>
    public AffectedTarget* AffectedTargets(Int32 i) { return Fields.AffectedTargets(i); }
    public EntityRefProjectile EntityRef { get { return (EntityRefProjectile)_entity._ref; } }
  }

  public unsafe struct AreaOfEffect {
    public Entity _entity;
    public Transform2D Transform2D;
    public Prefab Prefab;
    public AreaOfEffectFields Fields;
    /// <summary>
    /// These properties forward to Fields. Setters called through an AreaOfEffect* write into the
    /// entity; on a copy they write only to the copy.
    /// </summary>
    public AbilitySpec AbilitySpec { get { return Fields.AbilitySpec.Asset; } set { Fields.AbilitySpec.Asset = value; } }
    public AbilityFormSpec AbilityFormSpec { get { return Fields.AbilityFormSpec.Asset; } set { Fields.AbilityFormSpec.Asset = value; } }
    public EntityRefCharacter Source { get { return Fields.Source; } set { Fields.Source = value; } }
    public FP LifeTime { get { return Fields.LifeTime; } set { Fields.LifeTime = value; } }
    public FP DelayTimeLeft { get { return Fields.DelayTimeLeft; } set { Fields.DelayTimeLeft = value; } }
    public FP Radius { get { return Fields.Radius; } set { Fields.Radius = value; } }
    public EntityRefAreaOfEffect EntityRef { get { return (EntityRefAreaOfEffect)_entity._ref; } }
  }

  public unsafe struct Buff {
    public Entity _entity;
    public Transform2D Transform2D;
    public BuffFields Fields;
    public BuffSpec BuffSpec { get { return Fields.BuffSpec.Asset; } set { Fields.BuffSpec.Asset = value; } }
    public EntityRefCharacter Source { get { return Fields.Source; } set { Fields.Source = value; } }
    public EntityRefCharacter Target { get { return Fields.Target; } set { Fields.Target = value; } }
    public Int16 StackAmount { get { return Fields.StackAmount; } set { Fields.StackAmount = value; } }
    public FP TimeLeft { get { return Fields.TimeLeft; } set { Fields.TimeLeft = value; } }
    /// <summary>
    /// NextBuffRef and PrevBuffRef are the links of the character's AppliedBuffs list. Changing one
    /// without its neighbours' matching link and Head, Tail and Count breaks the list.
    /// </summary>
    public EntityRefBuff NextBuffRef { get { return Fields.NextBuffRef; } set { Fields.NextBuffRef = value; } }
    public EntityRefBuff PrevBuffRef { get { return Fields.PrevBuffRef; } set { Fields.PrevBuffRef = value; } }
    /// <summary>
    /// Read-only copy; write through Fields.AffectedBuffObjective.
    /// </summary>
    public BuffObjective AffectedBuffObjective { get { return Fields.AffectedBuffObjective; } }
    /// <summary>
    /// Casts the header's untyped ref to EntityRefBuff without checking _type.
    /// </summary>
    public EntityRefBuff EntityRef { get { return (EntityRefBuff)_entity._ref; } }
  }

  #endregion

  #region Input, globals, entities

  public struct Input {
    public FPVector2 Movement;
    public FP FacingAngle;
    public Button Ability1;
    public Button Ability2;
    public Button Ability3;
    public Button Ability4;
    public EntityRefCharacter Target;
    public FPVector2 AbilityTargetPosition;
    public Boolean IsInGameScene;
  }

  public unsafe struct _globals_ {
    public FP DeltaTime;
    public AssetRefMap Map;
    public RNGSession RngSession;
    public GameState State;
    public FP GameStartCountDown;
    public FP GameOverTimeLeft;
    public FP HPRegenTimer;
    public Int32 ReadyPlayers;
    private SpawnerArray _PlayerSpawners;
    private InputArray _input;
    /// <summary>
    /// A separate counter, not derived from _input, whose length is fixed at 5.
    /// </summary>
    public Int32 inputSize;
    /// <summary>
    /// Bit i set: system i is disabled.
    /// </summary>
    public UInt64 SystemsDisabled;
    public Spawner* PlayerSpawners(Int32 i) { return (Spawner*)Unsafe.AsPointer(ref _PlayerSpawners[i]); }
    public Int32 PlayerSpawnersSize { get { return 5; } }
    /// <summary>
    /// Returns a pointer into the 5-slot _input array. No size property accompanies it, so callers
    /// must keep i within 0..4 themselves.
    /// </summary>
    public Input* input(Int32 i) { return (Input*)Unsafe.AsPointer(ref _input[i]); }

    public static unsafe void Serialize(_globals_* p, BitStream stream) {
      // Passes the whole struct, private arrays and padding included, to the stream as one byte
      // block of sizeof(_globals_). Any change to field order, type or count changes that block,
      // so both sides must share the same layout.
      stream.SerializeBuffer((Byte*)p, sizeof(_globals_));
    }
  }

  /// <summary>
  /// Fixed slots: 32 area effects, 64 projectiles, 5 characters, 128 buffs.
  /// </summary>
  public unsafe struct _entities_ {
    private AreaOfEffectArray _AreaOfEffect;
    private ProjectileArray _Projectile;
    private CharacterArray _Character;
    private BuffArray _Buff;
    /// <summary>
    /// Each accessor returns a pointer to slot i of its fixed array. The slot's Entity header, not
    /// the index, tells whether it holds a live entity.
    /// </summary>
    public AreaOfEffect* AreaOfEffect(Int32 i) { return (AreaOfEffect*)Unsafe.AsPointer(ref _AreaOfEffect[i]); }
    public Projectile* Projectile(Int32 i) { return (Projectile*)Unsafe.AsPointer(ref _Projectile[i]); }
    public Character* Character(Int32 i) { return (Character*)Unsafe.AsPointer(ref _Character[i]); }
    public Buff* Buff(Int32 i) { return (Buff*)Unsafe.AsPointer(ref _Buff[i]); }

    public static unsafe void Serialize(_entities_* p, BitStream stream) {
      // Like _globals_.Serialize, this moves every slot, active or not, as one raw byte block. The
      // block's size and layout follow the array lengths.
      stream.SerializeBuffer((Byte*)p, sizeof(_entities_));
    }
  }

  #endregion

  #region Iterators and filters

  /// <summary>
  /// Walks the slots from the first one and stops at active ones only.
  /// </summary>
  public unsafe struct AreaOfEffectIterator {
    AreaOfEffect* _first;
    Int32 _index;
    /// <summary>
    /// Starts at -1 because Next pre-increments. Current is meaningful only after Next has returned
    /// true.
    /// </summary>
    public AreaOfEffectIterator(AreaOfEffect* first) { _first = first; _index = -1; }
    /// <summary>
    /// Scans forward from the slot after the current one. With slots 0 and 1 inactive and slot 2
    /// active, the first Next stops at _index 2. After returning false, _index is 32, and Current
    /// then points one past the last slot.
    /// </summary>
    public Boolean Next() { while (++_index < 32) { if (_first[_index]._entity._active) return true; } return false; }
    public AreaOfEffect* Current { get { return _first + _index; } }
  }

  public unsafe struct ProjectileIterator {
    Projectile* _first;
    Int32 _index;
    public ProjectileIterator(Projectile* first) { _first = first; _index = -1; }
    /// <summary>
    /// The bound of 64 must equal ProjectileArray's length.
    /// </summary>
    public Boolean Next() { while (++_index < 64) { if (_first[_index]._entity._active) return true; } return false; }
    public Projectile* Current { get { return _first + _index; } }
  }

  public unsafe struct CharacterIterator {
    Character* _first;
    Int32 _index;
    public CharacterIterator(Character* first) { _first = first; _index = -1; }
    /// <summary>
    /// The bound of 5 must equal CharacterArray's length.
    /// </summary>
    public Boolean Next() { while (++_index < 5) { if (_first[_index]._entity._active) return true; } return false; }
    public Character* Current { get { return _first + _index; } }
  }

  public unsafe struct BuffIterator {
    Buff* _first;
    Int32 _index;
    public BuffIterator(Buff* first) { _first = first; _index = -1; }
    /// <summary>
    /// The bound of 128 must equal BuffArray's length.
    /// </summary>
    public Boolean Next() { while (++_index < 128) { if (_first[_index]._entity._active) return true; } return false; }
    public Buff* Current { get { return _first + _index; } }
  }

  /// <summary>
  /// These filters carry only an Entity pointer and no component pointers.
  /// </summary>
  public unsafe struct AnimatorFilter { public Entity* Entity; }
  public unsafe struct DynamicBody3DFilter { public Entity* Entity; }
  public unsafe struct NavMeshAgentExperimentalFilter { public Entity* Entity; }
  public unsafe struct Transform2DVerticalFilter { public Entity* Entity; }
  public unsafe struct Transform3DFilter { public Entity* Entity; }

  #endregion
}
