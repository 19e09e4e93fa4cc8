/*
 * Holds a frame's state and the per-frame plumbing around it: a native globals block, a native
 * entities block, a linked list of raised events, a queue of entities to destroy and a map of
 * player data. FrameEvents methods each take a pooled event, fill it, and push it onto the frame's
 * list through AddEvent; Reset later walks that list and releases every event. Serialize,
 * Deserialize and CopyFrom move the player map and both native blocks, while CalculateChecksum
 * hashes only the two blocks. Within a simulated step, PreSimulatePrepare clears the destroy queue
 * first and PostSimulateCleanup drains it last, so destroy requests take effect only at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.Deterministic;

namespace Quantum {
  using Core;
  using Assert = Core.Assert;

  [DebugBuildAttribute]
  
  public unsafe partial class Frame {
    public partial class FrameSignals {
      /// <summary>
      /// Frame the signal methods act on, set once by the constructor.
      /// </summary>
      Frame _f;

      public FrameSignals(Frame f) {
        _f = f;
      }
    }

    /// <summary>
    /// Builds events for the owning frame: every raise method below takes an instance from
    /// EventPool, copies its arguments into the event's fields and prepends it to the frame's list,
    /// so the event is only reachable through EventHead afterwards.
    /// </summary>
    public class FrameEvents {
      /// <summary>
      /// Matches the seventeen raise methods in this class.
      /// </summary>
      public const Int32 EVENT_TYPE_COUNT = 17;

      Frame _f;

      public void OnFailedToUseAbility(AbilityFailedReason Reason, FP CooldownTimeLeft, AssetRefAbilitySpec AbilitySpec) {
        EventOnFailedToUseAbility evnt = EventPool<EventOnFailedToUseAbility>.Alloc();
        evnt._Reason = Reason;
        evnt._CooldownTimeLeft = CooldownTimeLeft;
        evnt._AbilitySpec = AbilitySpec;
        _f.AddEvent(evnt);
      }

      public void OnAbilityCastingStart(EntityRefCharacter Caster) {
        EventOnAbilityCastingStart evnt = EventPool<EventOnAbilityCastingStart>.Alloc();
        evnt._Caster = Caster;
        _f.AddEvent(evnt);
      }

      public void OnAbilityCastCancel(EntityRefCharacter Caster) {
        EventOnAbilityCastCancel evnt = EventPool<EventOnAbilityCastCancel>.Alloc();
        evnt._Caster = Caster;
        _f.AddEvent(evnt);
      }

      public void OnAbilityCastingDone(EntityRefCharacter Caster) {
        EventOnAbilityCastingDone evnt = EventPool<EventOnAbilityCastingDone>.Alloc();
        evnt._Caster = Caster;
        _f.AddEvent(evnt);
      }

      public void OnAbilityExecuted(EntityRefCharacter Caster, AssetRefAbilitySpec ExecutedAbilitySpec) {
        EventOnAbilityExecuted evnt = EventPool<EventOnAbilityExecuted>.Alloc();
        evnt._Caster = Caster;
        evnt._ExecutedAbilitySpec = ExecutedAbilitySpec;
        _f.AddEvent(evnt);
      }

      public void OnProjectileHit(FPVector2 CollisionPosition, FPVector2 ContractNormal, AssetRefAbilityFormSpec AbilityFormSpec, EntityRefCharacter Source, EntityRefCharacter Target) {
        EventOnProjectileHit evnt = EventPool<EventOnProjectileHit>.Alloc();
        evnt._CollisionPosition = CollisionPosition;
        evnt._ContractNormal = ContractNormal;
        evnt._AbilityFormSpec = AbilityFormSpec;
        evnt._Source = Source;
        evnt._Target = Target;
        _f.AddEvent(evnt);
      }

      public void OnAISpawned(EntityRefCharacter AICharacter) {
        EventOnAISpawned evnt = EventPool<EventOnAISpawned>.Alloc();
        evnt._AICharacter = AICharacter;
        _f.AddEvent(evnt);
      }

      /// <summary>
      /// Carries no data; the event type alone is the message.
      /// </summary>
      public void OnGameOver() {
        EventOnGameOver evnt = EventPool<EventOnGameOver>.Alloc();
        _f.AddEvent(evnt);
      }

      public void OnGameStateChanged(GameState newState) {
        EventOnGameStateChanged evnt = EventPool<EventOnGameStateChanged>.Alloc();
        evnt._newState = newState;
        _f.AddEvent(evnt);
      }

      public void OnPlayerInGame(EntityRefCharacter Character) {
        EventOnPlayerInGame evnt = EventPool<EventOnPlayerInGame>.Alloc();
        evnt._Character = Character;
        _f.AddEvent(evnt);
      }

      public void OnBuffApplied(EntityRefBuff Buff, EntityRefCharacter Character) {
        EventOnBuffApplied evnt = EventPool<EventOnBuffApplied>.Alloc();
        evnt._Buff = Buff;
        evnt._Character = Character;
        _f.AddEvent(evnt);
      }

      /// <summary>
      /// Buff is used elsewhere through Buff pointers, so it is an unmanaged struct and is passed
      /// here by value; the event keeps its own copy of the buff's fields, readable even after that
      /// buff slot is destroyed or reused.
      /// </summary>
      public void OnBuffRemoved(Buff Buff, EntityRefCharacter Character) {
        EventOnBuffRemoved evnt = EventPool<EventOnBuffRemoved>.Alloc();
        evnt._Buff = Buff;
        evnt._Character = Character;
        _f.AddEvent(evnt);
      }

      public void OnAllBuffRemoved(EntityRefCharacter Character) {
        EventOnAllBuffRemoved evnt = EventPool<EventOnAllBuffRemoved>.Alloc();
        evnt._Character = Character;
        _f.AddEvent(evnt);
      }

      public void OnEffectAppliedFromBuff(EntityRefBuff Buff, FP Amount, EntityRefCharacter Source, EntityRefCharacter Target) {
        EventOnEffectAppliedFromBuff evnt = EventPool<EventOnEffectAppliedFromBuff>.Alloc();
        evnt._Buff = Buff;
        evnt._Amount = Amount;
        evnt._Source = Source;
        evnt._Target = Target;
        _f.AddEvent(evnt);
      }

      public void OnVitalControl(EntityRefCharacter SourceCharacter, EntityRefCharacter TargetCharacter, StatName TargetStat, VitalControlType ControlType, bool IsCritical, bool IsFatal, FP Amount, bool DisplayLocalOnly) {
        EventOnVitalControl evnt = EventPool<EventOnVitalControl>.Alloc();
        evnt._SourceCharacter = SourceCharacter;
        evnt._TargetCharacter = TargetCharacter;
        evnt._TargetStat = TargetStat;
        evnt._ControlType = ControlType;
        evnt._IsCritical = IsCritical;
        evnt._IsFatal = IsFatal;
        evnt._Amount = Amount;
        evnt._DisplayLocalOnly = DisplayLocalOnly;
        _f.AddEvent(evnt);
      }

      public void OnImmuned(EntityRefCharacter Character) {
        EventOnImmuned evnt = EventPool<EventOnImmuned>.Alloc();
        evnt._Character = Character;
        _f.AddEvent(evnt);
      }

      public void OnCharacterDeath(EntityRefCharacter DiedCharacter, EntityRefCharacter KilledCharacter) {
        EventOnCharacterDeath evnt = EventPool<EventOnCharacterDeath>.Alloc();
        evnt._DiedCharacter = DiedCharacter;
        evnt._KilledCharacter = KilledCharacter;
        _f.AddEvent(evnt);
      }

      public FrameEvents(Frame f) {
        _f = f;
      }
    }

    /// <summary>
    /// InitGen fills each of these arrays from _systems through BuildSignalsArray, keeping the
    /// systems' order; a system implementing none of these interfaces appears in none of the
    /// arrays.
    /// </summary>
    private ISignalUseAbility[]                                        _ISignalUseAbilitySystems;
    private ISignalOnCharacterInitialised[]                            _ISignalOnCharacterInitialisedSystems;
    private ISignalApplyBuff[]                                         _ISignalApplyBuffSystems;
    private ISignalOnBuffApplied[]                                     _ISignalOnBuffAppliedSystems;
    private ISignalRemoveBuff[]                                        _ISignalRemoveBuffSystems;
    private ISignalRemoveBuffCheckStack[]                              _ISignalRemoveBuffCheckStackSystems;
    private ISignalRemoveBuffs[]                                       _ISignalRemoveBuffsSystems;
    private ISignalRemoveBuffsCheckStack[]                             _ISignalRemoveBuffsCheckStackSystems;
    private ISignalOnBuffRemoved[]                                     _ISignalOnBuffRemovedSystems;
    private ISignalRemoveAllBuffs[]                                    _ISignalRemoveAllBuffsSystems;
    private ISignalOnAllBuffRemoved[]                                  _ISignalOnAllBuffRemovedSystems;
    private ISignalControlVital[]                                      _ISignalControlVitalSystems;
    private ISignalOnCharacterDeath[]                                  _ISignalOnCharacterDeathSystems;
    private ISignalOnAreaOfEffectCreated[]                             _ISignalOnAreaOfEffectCreatedSystems;
    private ISignalOnAreaOfEffectDestroy[]                             _ISignalOnAreaOfEffectDestroySystems;
    private ISignalOnProjectileCreated[]                               _ISignalOnProjectileCreatedSystems;
    private ISignalOnProjectileDestroy[]                               _ISignalOnProjectileDestroySystems;
    private ISignalOnCharacterCreated[]                                _ISignalOnCharacterCreatedSystems;
    private ISignalOnCharacterDestroy[]                                _ISignalOnCharacterDestroySystems;
    private ISignalOnBuffCreated[]                                     _ISignalOnBuffCreatedSystems;
    private ISignalOnBuffDestroy[]                                     _ISignalOnBuffDestroySystems;
    private ISignalOnCollisionDynamicCharacterProjectile[]             _ISignalOnCollisionDynamicCharacterProjectileSystems;
    private ISignalOnTriggerDynamicCharacterProjectile[]               _ISignalOnTriggerDynamicCharacterProjectileSystems;

    /// <summary>
    /// Native block of global state, allocated and zeroed by AllocGen, released by FreeGen,
    /// byte-copied by CopyFromGen and hashed by CalculateChecksum.
    /// </summary>
    private _globals_*                   _globals  ;
    /// <summary>
    /// Native block of fixed entity slots addressed by a reference's index; InitGen numbers 32
    /// area-of-effect, 64 projectile, 5 character and 128 buff slots.
    /// </summary>
    private _entities_*                  _entities ;
    private Int32                        _simulationRate;
    private FrameEvents                  _frameEvents;
    private FrameSignals                 _frameSignals;
    /// <summary>
    /// Head of a singly linked list of this frame's events; AddEvent pushes at the head, so the
    /// list runs from newest to oldest.
    /// </summary>
    private EventBase                    _events;
    private DynamicScene                 _scene;
    private DynamicScene3D               _scene3D;
    private AnimatorUpdater              _animator;
    private NavMeshUpdater               _navMeshUpdater;
    private RuntimeConfig                _runtimeConfig;
    private SimulationConfig             _simulationConfig;
    private DeterministicSessionConfig   _sessionConfig;
    private SystemBase[]                 _systems;
    /// <summary>
    /// References awaiting destruction, filled by the Destroy methods and drained by
    /// PostSimulateCleanup.
    /// </summary>
    private Queue<EntityRef>             _destroy;
    /// <summary>
    /// Maps a player slot index to the raw bytes and parsed RuntimePlayer last received for that
    /// slot; AddOrSet and Add return a map that is assigned back to this field.
    /// </summary>
    private PersistentMap<Int32, RuntimePlayerData> _playerData;

    /// <summary>
    /// Accepts every manifold by always returning true.
    /// </summary>
    private class DummyManifoldFilter : IEntityManifoldFilter {
      public Boolean Filter(FrameBase frame, DynamicScene.Manifold manifold) {
        return true;
      }
    }

    /// <summary>
    /// Arrays for player data, entity lifecycle, collision, trigger and navmesh target signals.
    /// </summary>
    private ISignalOnPlayerDataSet[]                                   _ISignalOnPlayerDataSet;
    private ISignalOnEntityCreated[]                                   _ISignalOnEntityCreateSystems;
    private ISignalOnEntityDestroy[]                                   _ISignalOnEntityDestroySystems;
    private ISignalOnCollisionStatic[]                                 _ISignalOnCollisionStaticSystems;
    private ISignalOnCollisionDynamic[]                                _ISignalOnCollisionDynamicSystems;
    private ISignalOnTriggerStatic[]                                   _ISignalOnTriggerStaticSystems;
    private ISignalOnTriggerDynamic[]                                  _ISignalOnTriggerDynamicSystems;
    private ISignalOnNavMeshTargetReached[]                            _ISignalOnNavMeshTargetReachedSystems;
    /// <summary>
    /// Returned by the EntityManifoldFilter property.
    /// </summary>
    private IEntityManifoldFilter                                      _entityManifoldFilter;

    /// <summary>
    /// Keeps the raw bytes beside the parsed player so both can be written out by
    /// SerializeRuntimePlayers.
    /// </summary>
    private struct RuntimePlayerData {
      public Byte[]        Data;
      public RuntimePlayer Player;
    }

    /// <summary>
    /// Looks up by slot number, the same key UpdatePlayerData uses; returns null if no data has
    /// arrived for that slot.
    /// </summary>
    public RuntimePlayer GetPlayerData(PlayerRef player) {
      RuntimePlayerData data;
      if (_playerData.TryFind((Int32)player, out data))
        return data.Player;
      return null;
    }
    /// <summary>
    /// Gives the newest event; following _tail reaches older ones.
    /// </summary>
    EventBase IFrameInternal.EventHead {
      get {
        return _events;
      }
    }

    public override Byte[] Serialize() {
      Byte[] audio = null;

      if (audio == null) {
        // Blocks are packed as players, globals, entities; Deserialize reads them back by position
        // 0, 1 and 2, so the two orders must stay the same.
        return ByteUtils.PackByteBlocks(SerializeRuntimePlayers(), SerializeGlobals(), SerializeEntities());
      } else {
        return ByteUtils.PackByteBlocks(SerializeRuntimePlayers(), SerializeGlobals(), SerializeEntities(), audio);
      }
    }

    public override void Deserialize(Byte[] data) {
      var blocks = ByteUtils.ReadByteBlocks(data).ToArray();
      // Player data is restored first, then both native blocks are overwritten.
      DeserializeRuntimePlayers(blocks[0]);
      DeserializeGlobals(blocks[1]);
      DeserializeEntities(blocks[2]);
    }

    Byte[] SerializeGlobals() {
      // The same _globals_.Serialize call writes or reads depending on the stream's Writing or
      // Reading flag, which keeps both directions in one field order; the buffer starts at twice
      // the struct size.
      var bitstream = new BitStream(sizeof(_globals_) * 2);
      bitstream.Writing = true;
      _globals_.Serialize(_globals, bitstream);
      return bitstream.ToArray();
    }

    void DeserializeGlobals(Byte[] bytes) {
      var bitstream = new BitStream(bytes);
      bitstream.Reading = true;
      // Writes into the existing _globals block; the pointer itself is unchanged.
      _globals_.Serialize(_globals, bitstream);
    }

    Byte[] SerializeEntities() {
      var bitstream = new BitStream(sizeof(_entities_) * 2);
      bitstream.Writing = true;
      // Same read/write pattern as the globals, applied to the entities block.
      _entities_.Serialize(_entities, bitstream);
      return bitstream.ToArray();
    }

    void DeserializeEntities(Byte[] bytes) {
      var bitstream = new BitStream(bytes);
      bitstream.Reading = true;
      _entities_.Serialize(_entities, bitstream);
    }

    /// <summary>
    /// Layout is the entry count, then for each entry its slot key, its raw bytes with a length
    /// prefix, and the RuntimePlayer's own serialized form.
    /// </summary>
    Byte[] SerializeRuntimePlayers() {
      var bitstream = new BitStream(1024 * 10);
      bitstream.Writing = true;
      bitstream.WriteInt(_playerData.Count);
      foreach (var player in _playerData.Iterator()) {
        bitstream.WriteInt(player.Key);
        bitstream.WriteByteArrayLengthPrefixed(player.Value.Data);
        player.Value.Player.Serialize(bitstream);
      }
      return bitstream.ToArray();
    }

    void DeserializeRuntimePlayers(Byte[] bytes) {
      var bitstream = new BitStream(bytes);
      bitstream.Reading = true;
      var count = bitstream.ReadInt();
      for (var i = 0; i < count; ++i) {
        var key = bitstream.ReadInt();
        var value = new RuntimePlayerData();
        value.Data = bitstream.ReadByteArrayLengthPrefixed();
        value.Player = new RuntimePlayer();
        value.Player.Serialize(bitstream);
        // Reads mirror SerializeRuntimePlayers field for field; each entry is added to the map
        // already held by this frame.
        _playerData = _playerData.Add(key, value);
      }
    }

    /// <summary>
    /// Releases all events raised in this frame.
    /// </summary>
    public sealed override void Reset() {
      try {
        var evnt = _events;
        while (evnt != null) {
          var curr = evnt;
          // The next link is read before Release so the walk never touches curr after it is
          // released.
          evnt = curr._tail;
          curr.Release();
        }
      } catch (Exception exn) { Log.Exception(exn); } finally {
        // Runs even when a release throws and the exception has been logged, so the frame never
        // keeps a partly released list.
        _events = null;
      }
    }
      
    /// <summary>
    /// Text dump of both native blocks, globals first.
    /// </summary>
    public string DumpFrame() { 
      return FrameDiffer.Dump("Globals", *_globals) + 
        FrameDiffer.Dump("Entities", *_entities);
    }

    /// <summary>
    /// Player data is not part of this checksum.
    /// </summary>
    public sealed override ulong CalculateChecksum() {
      var globalsChecksum = CRC64.Calculate(0, (Byte*)_globals, sizeof(_globals_));
      var entitiesChecksum = CRC64.Calculate(0, (Byte*)_entities, sizeof(_entities_));
      var hash = (ulong)17;
      // With globals checksum g and entities checksum e the result is (17*31 + g)*31 + e = 16337 +
      // 31g + e, so the hash depends on which block holds which content.
      hash = hash * 31 + globalsChecksum;
      hash = hash * 31 + entitiesChecksum;
      return hash;
    }

    public sealed override void CopyFrom(DeterministicFrame frame_) {
      // Throws InvalidCastException if frame_ is not a Frame.
      var frame = (Frame)frame_;
      // The player map is shared by reference, while CopyFromGen byte-copies both native blocks
      // into this frame's own memory.
      _playerData = frame._playerData;
      CopyFromGen(frame);
    }

    public sealed override void Free() {
      // Releases both native blocks; the frame must not be used afterwards.
      FreeGen();
    }

    /// <summary>
    /// Clears the queue of entities pending destruction.
    /// Called internally from the frame implementation and should not be called from game code.
    /// </summary>
    public void PreSimulatePrepare() {
      // Drops requests left from an earlier step so they cannot carry into this one.
      _destroy.Clear();
    }

    /// <summary>
    /// Cleans up destroyed entities.
    /// Called internally from the frame implementation and should not be called from game code.
    /// </summary>
    public void PostSimulateCleanup() {
      // entity destroy is always executed at the end of the frame
      while (_destroy.Count > 0) {
        // Requests run first in, first out, and entries queued while this loop runs are handled
        // before it ends; GetEntity yields null for a reference of unknown type or with an
        // outdated version, and that result is passed on as is.
        DestroyEntityInternal(GetEntity(_destroy.Dequeue()));
      }
    }
  }
}
