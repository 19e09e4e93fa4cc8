/*
 * Defines the event classes the simulation raises, each carrying its data in public underscore
 * fields behind read-only properties. Every event derives from FrameEvent<T>, whose Release
 * returns the instance to a pool for its own type. Fields hold entity refs, asset refs and plain
 * values rather than pointers into frame memory.
 */
using System;
using Photon.Deterministic;

#pragma warning disable 1591

namespace Quantum {
  // Filled by the methods of Frame.FrameEvents; Frame.Reset hands each back to its pool.

  public abstract class FrameEvent<T> : EventBase where T : FrameEvent<T>, new() {
    /// <summary>
    /// Each event shown passes its own class as T, so the cast in Release holds and each event type
    /// has its own pool.
    /// </summary>
    public override void Release() {
      // After release, the pool may hand this same object to a later event, which overwrites its
      // fields.
      EventPool<T>.Release((T)this);
    }
  }

  public partial class EventOnFailedToUseAbility : FrameEvent<EventOnFailedToUseAbility> {
    public AbilityFailedReason _Reason;
    /// <summary>
    /// AbilitySystem fills this with the larger of the socket's cooldown and global cooldown for
    /// every failure reason. For example, a Dead failure with 0.8 of cooldown left reports 0.8.
    /// </summary>
    public FP                  _CooldownTimeLeft;
    public AssetRefAbilitySpec _AbilitySpec;

    /// <summary>
    /// This is the first failed check in UseAbility's order, or the reason CheckCondition set.
    /// </summary>
    public AbilityFailedReason Reason { get { return _Reason; } }
    public FP CooldownTimeLeft { get { return _CooldownTimeLeft; } }
    public AssetRefAbilitySpec AbilitySpec { get { return _AbilitySpec; } }
  }

  public partial class EventOnAbilityCastingStart : FrameEvent<EventOnAbilityCastingStart> {
    /// <summary>
    /// AbilitySystem raises start, then either cancel or done, for the caster of a timed cast. A
    /// cancel clears the cast, so done never follows it for the same cast.
    /// </summary>
    public EntityRefCharacter _Caster;

    public EntityRefCharacter Caster { get { return _Caster; } }
  }

  public partial class EventOnAbilityCastCancel : FrameEvent<EventOnAbilityCastCancel> {
    public EntityRefCharacter _Caster;

    public EntityRefCharacter Caster { get { return _Caster; } }
  }

  public partial class EventOnAbilityCastingDone : FrameEvent<EventOnAbilityCastingDone> {
    public EntityRefCharacter _Caster;

    public EntityRefCharacter Caster { get { return _Caster; } }
  }

  public partial class EventOnAbilityExecuted : FrameEvent<EventOnAbilityExecuted> {
    public EntityRefCharacter  _Caster;
    public AssetRefAbilitySpec _ExecutedAbilitySpec;

    public EntityRefCharacter Caster { get { return _Caster; } }
    public AssetRefAbilitySpec ExecutedAbilitySpec { get { return _ExecutedAbilitySpec; } }
  }

  public partial class EventOnProjectileHit : FrameEvent<EventOnProjectileHit> {
    public FPVector2               _CollisionPosition;
    public FPVector2               _ContractNormal;
    public AssetRefAbilityFormSpec _AbilityFormSpec;
    public EntityRefCharacter      _Source;
    public EntityRefCharacter      _Target;

    public FPVector2 CollisionPosition { get { return _CollisionPosition; } }
    public FPVector2 ContractNormal { get { return _ContractNormal; } }
    public AssetRefAbilityFormSpec AbilityFormSpec { get { return _AbilityFormSpec; } }
    public EntityRefCharacter Source { get { return _Source; } }
    public EntityRefCharacter Target { get { return _Target; } }
  }

  public partial class EventOnAISpawned : FrameEvent<EventOnAISpawned> {
    public EntityRefCharacter _AICharacter;

    public EntityRefCharacter AICharacter { get { return _AICharacter; } }
  }

  public partial class EventOnGameOver : FrameEvent<EventOnGameOver> {
  }

  public partial class EventOnGameStateChanged : FrameEvent<EventOnGameStateChanged> {
    public GameState _newState;

    public GameState newState { get { return _newState; } }
  }

  public partial class EventOnPlayerInGame : FrameEvent<EventOnPlayerInGame> {
    /// <summary>
    /// CharacterSystem raises this once the new character is set up and OnCharacterInitialised has
    /// run.
    /// </summary>
    public EntityRefCharacter _Character;

    public EntityRefCharacter Character { get { return _Character; } }
  }

  public partial class EventOnBuffApplied : FrameEvent<EventOnBuffApplied> {
    /// <summary>
    /// This is a ref, so it must be resolved in the frame to read the buff, unlike the copy held by
    /// EventOnBuffRemoved.
    /// </summary>
    public EntityRefBuff      _Buff;
    public EntityRefCharacter _Character;

    public EntityRefBuff Buff { get { return _Buff; } }
    public EntityRefCharacter Character { get { return _Character; } }
  }

  public partial class EventOnBuffRemoved : FrameEvent<EventOnBuffRemoved> {
    /// <summary>
    /// Holds a copy of the Buff struct rather than a ref, so its data stays readable after the
    /// buff's slot is freed or reused.
    /// </summary>
    public Buff               _Buff;
    public EntityRefCharacter _Character;

    public Buff Buff { get { return _Buff; } }
    public EntityRefCharacter Character { get { return _Character; } }
  }

  public partial class EventOnAllBuffRemoved : FrameEvent<EventOnAllBuffRemoved> {
    public EntityRefCharacter _Character;

    public EntityRefCharacter Character { get { return _Character; } }
  }

  public partial class EventOnEffectAppliedFromBuff : FrameEvent<EventOnEffectAppliedFromBuff> {
    public EntityRefBuff      _Buff;
    public FP                 _Amount;
    public EntityRefCharacter _Source;
    public EntityRefCharacter _Target;

    public EntityRefBuff Buff { get { return _Buff; } }
    public FP Amount { get { return _Amount; } }
    public EntityRefCharacter Source { get { return _Source; } }
    public EntityRefCharacter Target { get { return _Target; } }
  }

  public partial class EventOnVitalControl : FrameEvent<EventOnVitalControl> {
    public EntityRefCharacter _SourceCharacter;
    public EntityRefCharacter _TargetCharacter;
    public StatName           _TargetStat;
    public VitalControlType   _ControlType;
    public bool               _IsCritical;
    public bool               _IsFatal;
    public FP                 _Amount;
    public bool               _DisplayLocalOnly;

    public EntityRefCharacter SourceCharacter { get { return _SourceCharacter; } }
    public EntityRefCharacter TargetCharacter { get { return _TargetCharacter; } }
    public StatName TargetStat { get { return _TargetStat; } }
    public VitalControlType ControlType { get { return _ControlType; } }
    public bool IsCritical { get { return _IsCritical; } }
    public bool IsFatal { get { return _IsFatal; } }
    public FP Amount { get { return _Amount; } }
    public bool DisplayLocalOnly { get { return _DisplayLocalOnly; } }
  }

  public partial class EventOnImmuned : FrameEvent<EventOnImmuned> {
    public EntityRefCharacter _Character;

    public EntityRefCharacter Character { get { return _Character; } }
  }

  public partial class EventOnCharacterDeath : FrameEvent<EventOnCharacterDeath> {
    public EntityRefCharacter _DiedCharacter;
    public EntityRefCharacter _KilledCharacter;

    public EntityRefCharacter DiedCharacter { get { return _DiedCharacter; } }
    public EntityRefCharacter KilledCharacter { get { return _KilledCharacter; } }
  }
}
