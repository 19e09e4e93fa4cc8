using System;
using Photon.Deterministic;

#pragma warning disable 1591

namespace Quantum {
  // Filled by the methods of Frame.FrameEvents; Frame.Reset hands each back to its pool.

  public partial class EventOnFailedToUseAbility : EventBase {
    public AbilityFailedReason _Reason;
    public FP                  _CooldownTimeLeft;
    public AssetRefAbilitySpec _AbilitySpec;

    public AbilityFailedReason Reason { get { return _Reason; } }
    public FP CooldownTimeLeft { get { return _CooldownTimeLeft; } }
    public AssetRefAbilitySpec AbilitySpec { get { return _AbilitySpec; } }

    public override void Release() {
      EventPool<EventOnFailedToUseAbility>.Release(this);
    }
  }

  public partial class EventOnAbilityCastingStart : EventBase {
    public EntityRefCharacter _Caster;

    public EntityRefCharacter Caster { get { return _Caster; } }

    public override void Release() {
      EventPool<EventOnAbilityCastingStart>.Release(this);
    }
  }

  public partial class EventOnAbilityCastCancel : EventBase {
    public EntityRefCharacter _Caster;

    public EntityRefCharacter Caster { get { return _Caster; } }

    public override void Release() {
      EventPool<EventOnAbilityCastCancel>.Release(this);
    }
  }

  public partial class EventOnAbilityCastingDone : EventBase {
    public EntityRefCharacter _Caster;

    public EntityRefCharacter Caster { get { return _Caster; } }

    public override void Release() {
      EventPool<EventOnAbilityCastingDone>.Release(this);
    }
  }

  public partial class EventOnAbilityExecuted : EventBase {
    public EntityRefCharacter  _Caster;
    public AssetRefAbilitySpec _ExecutedAbilitySpec;

    public EntityRefCharacter Caster { get { return _Caster; } }
    public AssetRefAbilitySpec ExecutedAbilitySpec { get { return _ExecutedAbilitySpec; } }

    public override void Release() {
      EventPool<EventOnAbilityExecuted>.Release(this);
    }
  }

  public partial class EventOnProjectileHit : EventBase {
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

    public override void Release() {
      EventPool<EventOnProjectileHit>.Release(this);
    }
  }

  public partial class EventOnAISpawned : EventBase {
    public EntityRefCharacter _AICharacter;

    public EntityRefCharacter AICharacter { get { return _AICharacter; } }

    public override void Release() {
      EventPool<EventOnAISpawned>.Release(this);
    }
  }

  public partial class EventOnGameOver : EventBase {
    public override void Release() {
      EventPool<EventOnGameOver>.Release(this);
    }
  }

  public partial class EventOnGameStateChanged : EventBase {
    public GameState _newState;

    public GameState newState { get { return _newState; } }

    public override void Release() {
      EventPool<EventOnGameStateChanged>.Release(this);
    }
  }

  public partial class EventOnPlayerInGame : EventBase {
    public EntityRefCharacter _Character;

    public EntityRefCharacter Character { get { return _Character; } }

    public override void Release() {
      EventPool<EventOnPlayerInGame>.Release(this);
    }
  }

  public partial class EventOnBuffApplied : EventBase {
    public EntityRefBuff      _Buff;
    public EntityRefCharacter _Character;

    public EntityRefBuff Buff { get { return _Buff; } }
    public EntityRefCharacter Character { get { return _Character; } }

    public override void Release() {
      EventPool<EventOnBuffApplied>.Release(this);
    }
  }

  public partial class EventOnBuffRemoved : EventBase {
    public Buff               _Buff;
    public EntityRefCharacter _Character;

    public Buff Buff { get { return _Buff; } }
    public EntityRefCharacter Character { get { return _Character; } }

    public override void Release() {
      EventPool<EventOnBuffRemoved>.Release(this);
    }
  }

  public partial class EventOnAllBuffRemoved : EventBase {
    public EntityRefCharacter _Character;

    public EntityRefCharacter Character { get { return _Character; } }

    public override void Release() {
      EventPool<EventOnAllBuffRemoved>.Release(this);
    }
  }

  public partial class EventOnEffectAppliedFromBuff : EventBase {
    public EntityRefBuff      _Buff;
    public FP                 _Amount;
    public EntityRefCharacter _Source;
    public EntityRefCharacter _Target;

    public EntityRefBuff Buff { get { return _Buff; } }
    public FP Amount { get { return _Amount; } }
    public EntityRefCharacter Source { get { return _Source; } }
    public EntityRefCharacter Target { get { return _Target; } }

    public override void Release() {
      EventPool<EventOnEffectAppliedFromBuff>.Release(this);
    }
  }

  public partial class EventOnVitalControl : EventBase {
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

    public override void Release() {
      EventPool<EventOnVitalControl>.Release(this);
    }
  }

  public partial class EventOnImmuned : EventBase {
    public EntityRefCharacter _Character;

    public EntityRefCharacter Character { get { return _Character; } }

    public override void Release() {
      EventPool<EventOnImmuned>.Release(this);
    }
  }

  public partial class EventOnCharacterDeath : EventBase {
    public EntityRefCharacter _DiedCharacter;
    public EntityRefCharacter _KilledCharacter;

    public EntityRefCharacter DiedCharacter { get { return _DiedCharacter; } }
    public EntityRefCharacter KilledCharacter { get { return _KilledCharacter; } }

    public override void Release() {
      EventPool<EventOnCharacterDeath>.Release(this);
    }
  }
}
