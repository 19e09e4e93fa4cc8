using System;
using System.Linq;
using Photon.Deterministic;

#pragma warning disable 1591

namespace Quantum {
  using Core;
  using Assert = Core.Assert;



  /// <summary>
  ///    auto generated
  /// </summary>

  public unsafe partial class Frame : FrameBase, IFrameInternal {

    /// <summary>
    /// Get entity base pointer of the specified entity reference.
    /// </summary>
    public Entity* GetEntity(EntityRef entity_ref) {
      // Returns null for an unknown type tag and also for a stale or inactive reference of a known
      // type.
      switch (entity_ref._type) {
        case EntityTypes.AreaOfEffect: {
          return (Entity*)GetAreaOfEffect((EntityRefAreaOfEffect)entity_ref);
        }
        case EntityTypes.Projectile: {
          return (Entity*)GetProjectile((EntityRefProjectile)entity_ref);
        }
        case EntityTypes.Character: {
          return (Entity*)GetCharacter((EntityRefCharacter)entity_ref);
        }
        case EntityTypes.Buff: {
          return (Entity*)GetBuff((EntityRefBuff)entity_ref);
        }
      }
      return null;
    }

    /// <summary>
    /// Queues the provided entity reference for destruction, ensures destruction by the end of the current/simulated frame.
    /// </summary>
    public void DestroyEntity(EntityRef entity_ref) {
      // Destruction is deferred. The entity stays readable until PostSimulateCleanup drains the
      // queue.
      _destroy.Enqueue(entity_ref);
    }

    /// <summary>
    /// Returns `true` if the entity exists; otherwise, it returns `false`.
    /// </summary>
    public Boolean AreaOfEffectExists(EntityRefAreaOfEffect entity_ref) {
      return GetAreaOfEffect(entity_ref) != null;
    }
    /// <summary>
    /// Queues the provided entity reference for destruction, ensures destruction by the end of the current/simulated frame.
    /// </summary>
    public void DestroyAreaOfEffect(EntityRefAreaOfEffect entity_ref) {
      _destroy.Enqueue((EntityRef)entity_ref);
    }
    /// <summary>
    /// The index is used as given. The reference counts as live only while the slot is active and
    /// both versions match. Example: a slot starts at version 1, creation makes it 2, and
    /// destroying it makes it 3. A ref taken at 2 then resolves to null.
    /// </summary>
    public AreaOfEffect* GetAreaOfEffect(EntityRefAreaOfEffect entity_ref) {
      AreaOfEffect* entity = _entities->AreaOfEffect(entity_ref._index);
      if (entity->_entity._active && entity->_entity._ref._version == entity_ref._version)
        return entity;
      return null;
    }
    public AreaOfEffectIterator GetAllAreaOfEffects() {
      // The iterator starts at slot 0 and covers inactive slots' memory as well as active ones.
      return new AreaOfEffectIterator(_entities->AreaOfEffect(0));
    }
    /// <summary>
    /// Returns `true` if the entity exists; otherwise, it returns `false`.
    /// </summary>
    public Boolean ProjectileExists(EntityRefProjectile entity_ref) {
      return GetProjectile(entity_ref) != null;
    }
    /// <summary>
    /// Queues the provided entity reference for destruction, ensures destruction by the end of the current/simulated frame.
    /// </summary>
    public void DestroyProjectile(EntityRefProjectile entity_ref) {
      _destroy.Enqueue((EntityRef)entity_ref);
    }
    public Projectile* GetProjectile(EntityRefProjectile entity_ref) {
      Projectile* entity = _entities->Projectile(entity_ref._index);
      if (entity->_entity._active && entity->_entity._ref._version == entity_ref._version)
        return entity;
      return null;
    }
    public ProjectileIterator GetAllProjectiles() {
      return new ProjectileIterator(_entities->Projectile(0));
    }
    /// <summary>
    /// Returns `true` if the entity exists; otherwise, it returns `false`.
    /// </summary>
    public Boolean CharacterExists(EntityRefCharacter entity_ref) {
      return GetCharacter(entity_ref) != null;
    }
    /// <summary>
    /// Queues the provided entity reference for destruction, ensures destruction by the end of the current/simulated frame.
    /// </summary>
    public void DestroyCharacter(EntityRefCharacter entity_ref) {
      _destroy.Enqueue((EntityRef)entity_ref);
    }
    public Character* GetCharacter(EntityRefCharacter entity_ref) {
      Character* entity = _entities->Character(entity_ref._index);
      if (entity->_entity._active && entity->_entity._ref._version == entity_ref._version)
        return entity;
      return null;
    }
    public CharacterIterator GetAllCharacters() {
      return new CharacterIterator(_entities->Character(0));
    }
    /// <summary>
    /// Returns `true` if the entity exists; otherwise, it returns `false`.
    /// </summary>
    public Boolean BuffExists(EntityRefBuff entity_ref) {
      return GetBuff(entity_ref) != null;
    }
    /// <summary>
    /// Queues the provided entity reference for destruction, ensures destruction by the end of the current/simulated frame.
    /// </summary>
    public void DestroyBuff(EntityRefBuff entity_ref) {
      _destroy.Enqueue((EntityRef)entity_ref);
    }
    public Buff* GetBuff(EntityRefBuff entity_ref) {
      Buff* entity = _entities->Buff(entity_ref._index);
      if (entity->_entity._active && entity->_entity._ref._version == entity_ref._version)
        return entity;
      return null;
    }
    public BuffIterator GetAllBuffs() {
      return new BuffIterator(_entities->Buff(0));
    }
    public Buffer<AnimatorFilter> GetAllAnimators() {
      var buffer = Buffer<AnimatorFilter>.Alloc(229);
      return buffer;
    }
    public Buffer<DynamicBody3DFilter> GetAllDynamicBody3Ds() {
      var buffer = Buffer<DynamicBody3DFilter>.Alloc(229);
      return buffer;
    }
    public Buffer<NavMeshAgentExperimentalFilter> GetAllNavMeshAgentExperimentals() {
      var buffer = Buffer<NavMeshAgentExperimentalFilter>.Alloc(229);
      return buffer;
    }
    public Buffer<Transform2DVerticalFilter> GetAllTransform2DVerticals() {
      var buffer = Buffer<Transform2DVerticalFilter>.Alloc(229);
      return buffer;
    }
    public Buffer<Transform3DFilter> GetAllTransform3Ds() {
      var buffer = Buffer<Transform3DFilter>.Alloc(229);
      return buffer;
    }
    #region PlayerInput

    /// <summary>
    /// Set input for the given player slot.
    /// </summary>
    /// <param name="player">Player slot</param>
    /// <param name="input">A struct with input data that will be copied.</param>
    public void SetPlayerInput(Int32 player, Input input) {
      // Player slots run from 0 to inputSize - 1.
      if (player < 0 || player >= _globals->inputSize)
        throw new ArgumentOutOfRangeException("player");
      var dest = _globals->input(player);
      dest->Movement = input.Movement;
      dest->FacingAngle = input.FacingAngle;
      // Unlike the other fields, buttons are not overwritten. Update combines the stored value,
      // the frame Number and the new input.
      dest->Ability1 = dest->Ability1.Update(Number, input.Ability1);
      dest->Ability2 = dest->Ability2.Update(Number, input.Ability2);
      dest->Ability3 = dest->Ability3.Update(Number, input.Ability3);
      dest->Ability4 = dest->Ability4.Update(Number, input.Ability4);
      dest->Target = input.Target;
      dest->AbilityTargetPosition = input.AbilityTargetPosition;
      dest->IsInGameScene = input.IsInGameScene;
    }

    /// <summary>
    /// Get input for the given player slot.
    /// </summary>
    /// <param name="player">Player slot</param>
    public Input* GetPlayerInput(Int32 player) {
      // The returned pointer aliases frame memory, so writes through it change simulation state.
      if (player < 0 || player >= _globals->inputSize)
        throw new ArgumentOutOfRangeException("player");
      return _globals->input(player);
    }

    #endregion


    /// <summary>
    /// Returns the runtime data structure 'global'.
    /// </summary>
    public _globals_* Global { get { return _globals; } }

    /// <summary>
    /// Returns the runtime data container 'entities'.
    /// </summary>
    public _entities_* Entities { get { return _entities; } }
    /// <summary>
    /// Returns the time interval of a simulation update.
    /// </summary>
    public FP DeltaTime { get { return _globals->DeltaTime; }  set { _globals->DeltaTime = value; } }

    /// <summary>
    /// Returns the simulation rate (number of updates per second).
    /// </summary>
    public Int32 SimulationRate { get { return _simulationRate; } }

    /// <summary>
    /// Returns the number of players defined for this simulation run.
    /// </summary>
    public Int32 PlayerCount { get { return _sessionConfig.PlayerCount; } }

    /// <summary>
    /// Returns the loaded map asset.
    /// </summary>
    public Map Map { get{ return _globals->Map.Asset;} set { _globals->Map.Asset = value;} }

    /// <summary>
    /// Returns the `DynamicScene` instance.
    /// </summary>
    public DynamicScene Scene { get { return _scene; } }

    /// <summary>
    /// Returns the `DynamicScene3D` instance.
    /// </summary>
    public DynamicScene3D Scene3D { get { return _scene3D; } }

    /// <summary>
    /// Returns the `AnimatorUpdater`.
    /// </summary>
    public AnimatorUpdater AnimatorUpdater { get { return _animator; } }

    /// <summary>
    /// Returns the `NavMeshUpdater`.
    /// </summary>
    public NavMeshUpdater NavMeshUpdater { get { return _navMeshUpdater; } }

    /// <summary>
    /// Access frame signals.
    /// </summary>
    public Quantum.Frame.FrameSignals Signals{ get { return _frameSignals; } }
    
    /// <summary>
    /// Access frame events.
    /// </summary>
    public Quantum.Frame.FrameEvents Events{ get { return _frameEvents; } }

    /// <summary>
    /// Access runtime config structure.
    /// </summary>
    public RuntimeConfig RuntimeConfig { get { return _runtimeConfig; } }

    /// <summary>
    /// Access simulation config structure.
    /// </summary>
    public SimulationConfig SimulationConfig { get { return _simulationConfig; } }

    /// <summary>
    /// Access deterministic session config.
    /// </summary>
    public DeterministicSessionConfig SessionConfig { get { return _sessionConfig; } }

    /// <summary>
    /// Returns the instantiated systems.
    /// </summary>
    public SystemBase[] Systems { get { return _systems; } }

    /// <summary>
    /// Returns the instance of the registered IEntityManifoldFilter or a default one if no system implements this interface.
    /// </summary>
    public override IEntityManifoldFilter EntityManifoldFilter { get { return _entityManifoldFilter; } }

   
    /// <summary>
    /// Only an exact type match counts, so a subclass of T is not found. On a miss it logs an error
    /// and returns (null, -1).
    /// </summary>
    private Photon.Deterministic.Tuple<SystemBase, int> FindSystem<T>() {
      for (int i = 0; i < _systems.Length; ++i) {
        if (_systems[i].GetType() == typeof(T)) {
          return Photon.Deterministic.Tuple.Create(_systems[i], i);
        }
      }

      Log.Error("System '{0}' not found, did you forget to add it to SystemSetup.CreateSystems ?", typeof(T).Name);
      return new Photon.Deterministic.Tuple<SystemBase, int>(null, -1);
    }

    private T[] BuildSignalsArray<T>() {
      // Keeps the order of _systems, so each signal array lists its implementers in system order.
      return _systems.Where(x => x is T).Cast<T>().ToArray();
    }

    /// <summary>
    /// Prepends the event, giving a newest-first singly linked list.
    /// </summary>
    void AddEvent(EventBase evnt) {
      evnt._tail = _events;
      _events = evnt;
    }

    /// <summary>
    /// Fixed capacities are 32 area effects, 64 projectiles, 5 characters and 128 buffs. Versions
    /// start at 1 and each create or destroy adds one, so a live slot always has an even version. A
    /// default ref with version 0 therefore never resolves.
    /// </summary>
    unsafe void InitGen() {

      {
        AreaOfEffect* ptr = _entities->AreaOfEffect(0);
        for (int i = 0; i < 32; ++i, ++ptr) {
          ptr->_entity._ref._index = i;
          ptr->_entity._ref._version = 1;
          ptr->_entity._ref._type = EntityTypes.AreaOfEffect;
        }
      }
      {
        Projectile* ptr = _entities->Projectile(0);
        for (int i = 0; i < 64; ++i, ++ptr) {
          ptr->_entity._ref._index = i;
          ptr->_entity._ref._version = 1;
          ptr->_entity._ref._type = EntityTypes.Projectile;
        }
      }
      {
        Character* ptr = _entities->Character(0);
        for (int i = 0; i < 5; ++i, ++ptr) {
          ptr->_entity._ref._index = i;
          ptr->_entity._ref._version = 1;
          ptr->_entity._ref._type = EntityTypes.Character;
        }
      }
      {
        Buff* ptr = _entities->Buff(0);
        for (int i = 0; i < 128; ++i, ++ptr) {
          ptr->_entity._ref._index = i;
          ptr->_entity._ref._version = 1;
          ptr->_entity._ref._type = EntityTypes.Buff;
        }
      }
      // This needs _systems to be populated already. Systems added later are never signalled.
      _ISignalUseAbilitySystems = BuildSignalsArray<ISignalUseAbility>();
      _ISignalOnCharacterInitialisedSystems = BuildSignalsArray<ISignalOnCharacterInitialised>();
      _ISignalApplyBuffSystems = BuildSignalsArray<ISignalApplyBuff>();
      _ISignalOnBuffAppliedSystems = BuildSignalsArray<ISignalOnBuffApplied>();
      _ISignalRemoveBuffSystems = BuildSignalsArray<ISignalRemoveBuff>();
      _ISignalRemoveBuffCheckStackSystems = BuildSignalsArray<ISignalRemoveBuffCheckStack>();
      _ISignalRemoveBuffsSystems = BuildSignalsArray<ISignalRemoveBuffs>();
      _ISignalRemoveBuffsCheckStackSystems = BuildSignalsArray<ISignalRemoveBuffsCheckStack>();
      _ISignalOnBuffRemovedSystems = BuildSignalsArray<ISignalOnBuffRemoved>();
      _ISignalRemoveAllBuffsSystems = BuildSignalsArray<ISignalRemoveAllBuffs>();
      _ISignalOnAllBuffRemovedSystems = BuildSignalsArray<ISignalOnAllBuffRemoved>();
      _ISignalControlVitalSystems = BuildSignalsArray<ISignalControlVital>();
      _ISignalOnCharacterDeathSystems = BuildSignalsArray<ISignalOnCharacterDeath>();
      _ISignalOnAreaOfEffectCreatedSystems = BuildSignalsArray<ISignalOnAreaOfEffectCreated>();
      _ISignalOnAreaOfEffectDestroySystems = BuildSignalsArray<ISignalOnAreaOfEffectDestroy>();
      _ISignalOnProjectileCreatedSystems = BuildSignalsArray<ISignalOnProjectileCreated>();
      _ISignalOnProjectileDestroySystems = BuildSignalsArray<ISignalOnProjectileDestroy>();
      _ISignalOnCharacterCreatedSystems = BuildSignalsArray<ISignalOnCharacterCreated>();
      _ISignalOnCharacterDestroySystems = BuildSignalsArray<ISignalOnCharacterDestroy>();
      _ISignalOnBuffCreatedSystems = BuildSignalsArray<ISignalOnBuffCreated>();
      _ISignalOnBuffDestroySystems = BuildSignalsArray<ISignalOnBuffDestroy>();
      _ISignalOnCollisionDynamicCharacterProjectileSystems = BuildSignalsArray<ISignalOnCollisionDynamicCharacterProjectile>();
      _ISignalOnTriggerDynamicCharacterProjectileSystems = BuildSignalsArray<ISignalOnTriggerDynamicCharacterProjectile>();
    }

    unsafe void FreeGen() {
      Native.Free(new IntPtr((void*)_globals));
      Native.Free(new IntPtr((void*)_entities));
    }
    unsafe void AllocGen() {
      // Zeroing makes every slot start inactive. It also keeps padding bytes identical on all
      // clients, which CalculateChecksum and CopyFromGen rely on.
      _globals = (_globals_*)((IntPtr)Native.Alloc(sizeof(_globals_))).ToPointer();
      Native.Zero((Byte*)_globals, sizeof(_globals_));
      _entities = (_entities_*)((IntPtr)Native.Alloc(sizeof(_entities_))).ToPointer();
      Native.Zero((Byte*)_entities, sizeof(_entities_));
    }

    /// <summary>
    /// A flat byte copy of both blocks. Both frames allocate the same struct sizes, so the lengths
    /// match.
    /// </summary>
    unsafe void CopyFromGen(Frame frame) {
      // copy allocated buffers
      Native.Copy((void*)_globals, (void*)frame._globals, (ulong)sizeof(_globals_));
      Native.Copy((void*)_entities, (void*)frame._entities, (ulong)sizeof(_entities_));
    }

    private unsafe void EntityCreate(Entity* entity) {
      // Creating into a slot that is already active fails this check.
      Assert.Check(!entity->_active);

      // set to next version so all other references to this entity will correctly identify as destroyed
      entity->_ref._version += 1;
      entity->_active = true;
    }

    private unsafe void EntityDestroy(Entity* entity) {
      // Destroying a slot that is not active fails this check.
      Assert.Check(entity->_active);

      // change version here to so other systems will be aware the entity was destroyed (if they currently hold out of data pointers after entity destroy call)
      entity->_ref._version += 1;
      entity->_active = false;
    }

    /// <summary>
    /// Returns `true` if the entity exists; otherwise, it returns `false`.
    /// </summary>
    public bool EntityExists(EntityRef entityRef) {
      return GetEntity(entityRef) != null;
    }

    /// <summary>
    /// Stores the new RPC data for every player first, then raises OnPlayerDataSet in ascending
    /// player order. Handlers therefore see all updates from this frame.
    /// </summary>
    void IFrameInternal.UpdatePlayerData() {
      ulong updatedPlayers = 0;
      for (Int32 i = 0; i < PlayerCount; ++i) {
        var bytes = GetRawRpc(i);
        if (bytes != null ) {
          // The mask has 64 bits, so each player index needs to stay below 64 to get its own bit.
          updatedPlayers |= 1ul << i;
          _playerData = _playerData.AddOrSet(i, new RuntimePlayerData() {
              Data   = bytes,
              Player = RuntimePlayer.FromByteArray(bytes)
            });
        }
      }

      if (updatedPlayers != 0) {
        for (Int32 i = 0; i < PlayerCount; ++i) {
          ulong playerMask = 1ul << i;
          if ((updatedPlayers & playerMask) == playerMask) {
            Signals.OnPlayerDataSet(i);
          }
        }
      }
    }
  }
}
