/*
 * Builds a frame and supplies its entity, system-switch and signal plumbing. The constructor
 * stores the configs, sets up the generated state, gathers the systems that implement each signal
 * interface, and seeds the globals from the configs. Entities live in fixed arrays of slots per
 * type. Creation takes the first inactive slot; destruction goes through a queue of refs, then
 * typed and generic destroy signals. Disabling a system sets a bit in a 64-bit mask in the
 * globals, and the collect methods hand out pointers into the entity slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Deterministic;

#pragma warning disable 1591

namespace Quantum {
  using Core;

  public unsafe partial class Frame : IPhysicsBodySource, INavMeshAgentSource {

    public Frame(SystemBase[] systems, DeterministicSessionConfig sessionConfig, RuntimeConfig runtimeConfig, SimulationConfig simulationConfig, FP deltaTime) {
      _systems = systems;
      _sessionConfig = sessionConfig;
      _runtimeConfig = runtimeConfig;
      _simulationConfig = simulationConfig;
      _destroy = new Queue<EntityRef>();
      _playerData = new PersistentMap<Int32, RuntimePlayerData>();
      _frameEvents = new FrameEvents(this);
      _frameSignals = new FrameSignals(this);

      // _globals is written only after these two calls, and the signal arrays are built after them
      // as well.
      AllocGen();
      InitGen();

      // Each array holds the systems implementing that interface, and FrameSignals walks it in
      // order; a signal with no implementer does nothing.
      _ISignalOnPlayerDataSet = BuildSignalsArray<ISignalOnPlayerDataSet>();
      _ISignalOnEntityCreateSystems = BuildSignalsArray<ISignalOnEntityCreated>();
      _ISignalOnEntityDestroySystems = BuildSignalsArray<ISignalOnEntityDestroy>();
      _ISignalOnCollisionStaticSystems = BuildSignalsArray<ISignalOnCollisionStatic>();
      _ISignalOnCollisionDynamicSystems = BuildSignalsArray<ISignalOnCollisionDynamic>();
      _ISignalOnTriggerStaticSystems = BuildSignalsArray<ISignalOnTriggerStatic>();
      _ISignalOnTriggerDynamicSystems = BuildSignalsArray<ISignalOnTriggerDynamic>();
      _ISignalOnNavMeshTargetReachedSystems = BuildSignalsArray<ISignalOnNavMeshTargetReached>();
      // Only the first system implementing IEntityManifoldFilter is used. A DummyManifoldFilter
      // stands in when no system implements it.
      _entityManifoldFilter = BuildSignalsArray<IEntityManifoldFilter>().FirstOrDefault() ?? new DummyManifoldFilter();

      DeltaTime = deltaTime;
      // A DeltaTime of 1/64 gives a rate of 64.
      _simulationRate = (FP._1 / deltaTime).AsInt;
      // Input slots follow the session's player count.
      _globals->inputSize = sessionConfig.PlayerCount;
      Map = runtimeConfig.Map.Instance;
      // The generator lives in the globals, so it is part of the frame's state. The RNG property
      // hands out a pointer to it, not a copy.
      _globals->RngSession = new RNGSession(runtimeConfig.Seed);

      _scene = new DynamicScene(this);
      _scene3D = new DynamicScene3D();
      _animator = new AnimatorUpdater();
      _navMeshUpdater = new NavMeshUpdater(this);
    }

    /// <summary>
    /// The session's random number generator, kept in the globals.
    /// </summary>
    public RNGSession* RNG { get { return &_globals->RngSession; } }

    /// <summary>
    /// Takes the first inactive of the 32 slots, zeroed apart from its ref, and raises OnAreaOfEffectCreated.
    /// </summary>
    public AreaOfEffect* CreateAreaOfEffect() {
      // Passing the first slot's address as bytes, with the struct size as the stride, lets one
      // scanner serve every entity type.
      var entity = (AreaOfEffect*)CreateEntity((Byte*)_entities->AreaOfEffect(0), sizeof(AreaOfEffect), 32);
      // The typed signal runs before the generic OnEntityCreated. Both run after the slot has been
      // zeroed and taken.
      Signals.OnAreaOfEffectCreated(entity);
      Signals.OnEntityCreated((Entity*)entity);
      return entity;
    }

    /// <summary>
    /// Takes the first inactive of the 64 slots, zeroed apart from its ref, and raises OnProjectileCreated.
    /// </summary>
    public Projectile* CreateProjectile() {
      var entity = (Projectile*)CreateEntity((Byte*)_entities->Projectile(0), sizeof(Projectile), 64);
      Signals.OnProjectileCreated(entity);
      Signals.OnEntityCreated((Entity*)entity);
      return entity;
    }

    /// <summary>
    /// Takes the first inactive of the 5 slots, zeroed apart from its ref, and raises OnCharacterCreated.
    /// </summary>
    public Character* CreateCharacter() {
      // With all five character slots in use, this call throws from CreateEntity.
      var entity = (Character*)CreateEntity((Byte*)_entities->Character(0), sizeof(Character), 5);
      Signals.OnCharacterCreated(entity);
      Signals.OnEntityCreated((Entity*)entity);
      return entity;
    }

    /// <summary>
    /// Takes the first inactive of the 128 slots, zeroed apart from its ref, and raises OnBuffCreated.
    /// </summary>
    public Buff* CreateBuff() {
      var entity = (Buff*)CreateEntity((Byte*)_entities->Buff(0), sizeof(Buff), 128);
      Signals.OnBuffCreated(entity);
      Signals.OnEntityCreated((Entity*)entity);
      return entity;
    }

    /// <summary>
    /// Takes the first inactive of the count slots, zeroed apart from its ref; each slot starts with its Entity.
    /// </summary>
    Entity* CreateEntity(Byte* slots, Int32 size, Int32 count) {
      // Scans from slot 0, so freed low slots are reused first; each step moves the pointer by one
      // entity size.
      for (Int32 i = 0; i < count; ++i, slots += size) {
        var entity = (Entity*)slots;
        if (!entity->_active) {
          // Zeroing wipes the whole slot, so the ref is saved and written back. It keeps the
          // entity type that DestroyEntityInternal switches on.
          var entity_ref = entity->_ref;
          Native.Zero(slots, size);
          entity->_ref = entity_ref;
          // EntityCreate then takes the zeroed slot into use.
          EntityCreate(entity);
          return entity;
        }
      }
      // Reached only when all count slots are active.
      throw new InvalidOperationException("No free slot");
    }

    /// <summary>
    /// Queues the provided projectile for destruction, ensures destruction by the end of the current/simulated frame.
    /// </summary>
    public void DestroyProjectile(Projectile* projectile) {
      // Only the ref is queued. The projectile stays active and readable until the queue is
      // handled.
      _destroy.Enqueue(projectile->_entity._ref);
    }

    /// <summary>
    /// Raises the typed destroy signal and OnEntityDestroy, then frees the slot.
    /// </summary>
    void DestroyEntityInternal(Entity* entity) {
      // The same entity may be queued twice: the second time its ref no longer resolves.
      if (entity == null)
        return;
      // The typed signal runs while the slot still holds its data, before the generic signal and
      // before EntityDestroy frees the slot. Any other type gets only OnEntityDestroy.
      switch (entity->_ref._type) {
        case EntityTypes.AreaOfEffect:
          Signals.OnAreaOfEffectDestroy((AreaOfEffect*)entity);
          break;
        case EntityTypes.Projectile:
          Signals.OnProjectileDestroy((Projectile*)entity);
          break;
        case EntityTypes.Character:
          Signals.OnCharacterDestroy((Character*)entity);
          break;
        case EntityTypes.Buff:
          Signals.OnBuffDestroy((Buff*)entity);
          break;
      }
      Signals.OnEntityDestroy(entity);
      EntityDestroy(entity);
    }

    /// <summary>
    /// Stops the Update of system T from the next call on. Bit i of SystemsDisabled stands for system i.
    /// </summary>
    public void SystemDisable<T>() {
      var system = FindSystem<T>();
      // FindSystem gives a negative index for a type with no system, and then nothing changes.
      if (system.Item1 < 0)
        return;
      // For example, the system at index 3 sets the bit worth 8. Setting the same bit again has no
      // further effect.
      _globals->SystemsDisabled |= 1ul << system.Item1;
    }

    public Boolean SystemIsEnabled(Int32 index) {
      // A clear bit means enabled, so a zero mask leaves every system running.
      return (_globals->SystemsDisabled & (1ul << index)) == 0;
    }

    /// <summary>
    /// Active characters and projectiles are the scene's bodies.
    /// </summary>
    public void CollectPhysicsBodies(List<PhysicsBody> bodies) {
      // Characters are added before projectiles. The entries point into the entity slots, so
      // changes made through them land directly in the frame's entities.
      var characters = GetAllCharacters();
      while (characters.Next()) {
        var c = characters.Current;
        bodies.Add(new PhysicsBody { Entity = c, Transform2D = &c->Transform2D, DynamicBody = &c->DynamicBody });
      }
      var projectiles = GetAllProjectiles();
      while (projectiles.Next()) {
        var p = projectiles.Current;
        bodies.Add(new PhysicsBody { Entity = p, Transform2D = &p->Transform2D, DynamicBody = &p->DynamicBody });
      }
    }

    /// <summary>
    /// Active characters are the nav mesh agents.
    /// </summary>
    public void CollectNavMeshAgents(List<NavMeshUpdater.NavMeshEntity> agents) {
      // Every active character is listed, computer fighters and human players alike.
      var characters = GetAllCharacters();
      while (characters.Next()) {
        var c = characters.Current;
        agents.Add(new NavMeshUpdater.NavMeshEntity { Entity = c, Transform2D = &c->Transform2D, Agent = &c->NavMeshAgent });
      }
    }

    /// <summary>
    /// Each method calls the implementing systems in system order.
    /// </summary>
    public partial class FrameSignals {
      public void UseAbility(Int32 abilityIndex, Character* source, Character* target, FPVector2 targetPosition) {
        // Handlers are called directly in turn. A handler that raises another signal finishes that
        // nested signal before the next handler of this one runs.
        foreach (var system in _f._ISignalUseAbilitySystems) system.UseAbility(_f, abilityIndex, source, target, targetPosition);
      }

      public void OnCharacterInitialised(Character* character) {
        // Raised by CharacterSystem after a human player's character has been set up.
        foreach (var system in _f._ISignalOnCharacterInitialisedSystems) system.OnCharacterInitialised(_f, character);
      }

      public void ApplyBuff(BuffSpec buffSpec, FPVector2 buffPosition, Character* source, Character* target) {
        foreach (var system in _f._ISignalApplyBuffSystems) system.ApplyBuff(_f, buffSpec, buffPosition, source, target);
      }

      public void OnBuffApplied(Buff* buff, Character* target) {
        foreach (var system in _f._ISignalOnBuffAppliedSystems) system.OnBuffApplied(_f, buff, target);
      }

      public void RemoveBuff(Buff* buff, Character* target) {
        foreach (var system in _f._ISignalRemoveBuffSystems) system.RemoveBuff(_f, buff, target);
      }

      public void RemoveBuffCheckStack(Buff* buff, Character* target) {
        foreach (var system in _f._ISignalRemoveBuffCheckStackSystems) system.RemoveBuffCheckStack(_f, buff, target);
      }

      public void RemoveBuffs(InfluenceType type, Buff* sourceBuff, Character* target) {
        foreach (var system in _f._ISignalRemoveBuffsSystems) system.RemoveBuffs(_f, type, sourceBuff, target);
      }

      public void RemoveBuffsCheckStack(InfluenceType type, Buff* sourceBuff, Character* target) {
        foreach (var system in _f._ISignalRemoveBuffsCheckStackSystems) system.RemoveBuffsCheckStack(_f, type, sourceBuff, target);
      }

      public void OnBuffRemoved(Buff* buff, Character* target) {
        foreach (var system in _f._ISignalOnBuffRemovedSystems) system.OnBuffRemoved(_f, buff, target);
      }

      public void RemoveAllBuffs(Character* target) {
        foreach (var system in _f._ISignalRemoveAllBuffsSystems) system.RemoveAllBuffs(_f, target);
      }

      public void OnAllBuffRemoved(Character* target) {
        foreach (var system in _f._ISignalOnAllBuffRemovedSystems) system.OnAllBuffRemoved(_f, target);
      }

      public void ControlVital(Character* source, Character* target, StatName vitalName, VitalControlType controlType, FP valueToApply, Boolean isCritical, Boolean displayLocalOnly) {
        foreach (var system in _f._ISignalControlVitalSystems) system.ControlVital(_f, source, target, vitalName, controlType, valueToApply, isCritical, displayLocalOnly);
      }

      public void OnCharacterDeath(Character* diedCharacter) {
        // CharacterSystem's handler takes a human character's body out of physics.
        foreach (var system in _f._ISignalOnCharacterDeathSystems) system.OnCharacterDeath(_f, diedCharacter);
      }

      public void OnAreaOfEffectCreated(AreaOfEffect* areaOfEffect) {
        foreach (var system in _f._ISignalOnAreaOfEffectCreatedSystems) system.OnAreaOfEffectCreated(_f, areaOfEffect);
      }

      public void OnAreaOfEffectDestroy(AreaOfEffect* areaOfEffect) {
        foreach (var system in _f._ISignalOnAreaOfEffectDestroySystems) system.OnAreaOfEffectDestroy(_f, areaOfEffect);
      }

      public void OnProjectileCreated(Projectile* projectile) {
        foreach (var system in _f._ISignalOnProjectileCreatedSystems) system.OnProjectileCreated(_f, projectile);
      }

      public void OnProjectileDestroy(Projectile* projectile) {
        foreach (var system in _f._ISignalOnProjectileDestroySystems) system.OnProjectileDestroy(_f, projectile);
      }

      public void OnCharacterCreated(Character* character) {
        foreach (var system in _f._ISignalOnCharacterCreatedSystems) system.OnCharacterCreated(_f, character);
      }

      public void OnCharacterDestroy(Character* character) {
        foreach (var system in _f._ISignalOnCharacterDestroySystems) system.OnCharacterDestroy(_f, character);
      }

      public void OnBuffCreated(Buff* buff) {
        foreach (var system in _f._ISignalOnBuffCreatedSystems) system.OnBuffCreated(_f, buff);
      }

      public void OnBuffDestroy(Buff* buff) {
        foreach (var system in _f._ISignalOnBuffDestroySystems) system.OnBuffDestroy(_f, buff);
      }

      public void OnCollisionDynamicCharacterProjectile(Character* character, Projectile* projectile, DynamicCollisionInfo info) {
        foreach (var system in _f._ISignalOnCollisionDynamicCharacterProjectileSystems) system.OnCollisionDynamicCharacterProjectile(_f, character, projectile, info);
      }

      public void OnTriggerDynamicCharacterProjectile(Character* character, Projectile* projectile, DynamicCollisionInfo info) {
        foreach (var system in _f._ISignalOnTriggerDynamicCharacterProjectileSystems) system.OnTriggerDynamicCharacterProjectile(_f, character, projectile, info);
      }

      public void OnPlayerDataSet(PlayerRef player) {
        // Uses the array built in the constructor; CharacterSystem's handler makes at most one
        // character per player.
        foreach (var system in _f._ISignalOnPlayerDataSet) system.OnPlayerDataSet(_f, player);
      }

      public void OnEntityCreated(Entity* entity) {
        // Raised by each Create method after its typed created signal.
        foreach (var system in _f._ISignalOnEntityCreateSystems) system.OnEntityCreated(_f, entity);
      }

      public void OnEntityDestroy(Entity* entity) {
        // Raised by DestroyEntityInternal after the typed destroy signal and before the slot is
        // freed.
        foreach (var system in _f._ISignalOnEntityDestroySystems) system.OnEntityDestroy(_f, entity);
      }

      public void OnCollisionStatic(StaticCollisionInfo info) {
        foreach (var system in _f._ISignalOnCollisionStaticSystems) system.OnCollisionStatic(_f, info);
      }

      public void OnCollisionDynamic(DynamicCollisionInfo info) {
        foreach (var system in _f._ISignalOnCollisionDynamicSystems) system.OnCollisionDynamic(_f, info);
      }

      public void OnTriggerStatic(StaticCollisionInfo info) {
        foreach (var system in _f._ISignalOnTriggerStaticSystems) system.OnTriggerStatic(_f, info);
      }

      public void OnTriggerDynamic(DynamicCollisionInfo info) {
        foreach (var system in _f._ISignalOnTriggerDynamicSystems) system.OnTriggerDynamic(_f, info);
      }

      public void OnNavMeshTargetReached(NavMeshAgent* agent, void* entity) {
        // The agent's entity arrives untyped and is cast to Entity* for the handlers.
        foreach (var system in _f._ISignalOnNavMeshTargetReachedSystems) system.OnNavMeshTargetReached(_f, agent, (Entity*)entity);
      }
    }
  }
}
