using System;
using Photon.Deterministic;

#pragma warning disable 1591

namespace Quantum {
  using Core;

  /// <summary>
  /// A system is stateless: all it works on lives in the frame it is handed.
  /// </summary>
  public abstract class SystemBase {
    public virtual void OnInit(Frame f) {
    }

    public abstract void Update(Frame f);
  }

  /// <summary>
  /// Steps the physics scene and turns its contacts into the contact signals.
  /// </summary>
  public unsafe abstract class PhysicsSystemBase : SystemBase, IContactCallbacks {
    /// <summary>
    /// Holds the frame only during Update, so the contact callbacks can raise signals on it.
    /// </summary>
    Frame _f;

    public override void Update(Frame f) {
      _f = f;
      f.Scene.Update(f.DeltaTime, this);
      _f = null;
    }

    public void OnStaticContact(PhysicsBody body, MapStaticCollider2D collider, FPVector2 point, FPVector2 normal, Boolean isTrigger) {
      var info = new StaticCollisionInfo { Entity = (Entity*)body.Entity, StaticData = collider, ContactPoint = point, ContactNormal = normal };
      if (isTrigger)
        _f.Signals.OnTriggerStatic(info);
      else
        _f.Signals.OnCollisionStatic(info);
    }

    public void OnDynamicContact(PhysicsBody a, PhysicsBody b, FPVector2 point, FPVector2 normal, Boolean isTrigger) {
      var info = new DynamicCollisionInfo { Entity = (Entity*)a.Entity, Other = (Entity*)b.Entity, ContactPoint = point, ContactNormal = normal };
      if (isTrigger)
        _f.Signals.OnTriggerDynamic(info);
      else
        _f.Signals.OnCollisionDynamic(info);

      // The typed signal takes the character first, so a projectile-character pair is turned round.
      if (info.Entity->_ref._type == EntityTypes.Projectile && info.Other->_ref._type == EntityTypes.Character)
        info = new DynamicCollisionInfo { Entity = info.Other, Other = info.Entity, ContactPoint = point, ContactNormal = -normal };
      if (info.Entity->_ref._type != EntityTypes.Character || info.Other->_ref._type != EntityTypes.Projectile)
        return;
      if (isTrigger)
        _f.Signals.OnTriggerDynamicCharacterProjectile((Character*)info.Entity, (Projectile*)info.Other, info);
      else
        _f.Signals.OnCollisionDynamicCharacterProjectile((Character*)info.Entity, (Projectile*)info.Other, info);
    }
  }

  public static class SystemSetup {
    /// <summary>
    /// Every system, in update order. The frame raises signals in this order too.
    /// </summary>
    public static SystemBase[] CreateSystems(RuntimeConfig runtimeConfig, SimulationConfig simulationConfig) {
      return new SystemBase[] {
        // core
        new PhysicsSystemPre(),
        new NavMeshAgentSystem(),
        new AnimatorSystem(),

        // game
        new GameSystem(),
        new AISpawnSystem(),
        new CharacterSystem(),
        new StatusSystem(),
        new AISystem(),
        new CharacterMovementSystem(),
        new AbilitySystem(),
        new ProjectileAbilitySystem(),
        new AreaOfEffectAbilitySystem(),
        new LavaSystem(),
        new HealthRegenerationSystem(),
      };
    }
  }
}
