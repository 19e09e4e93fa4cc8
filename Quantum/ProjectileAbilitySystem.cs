/*
 * Handles projectile hits and their lifetime. The trigger signal first rejects self-hits and
 * non-targets. It then either reflects the projectile, spending one charge from both the
 * projectile and the character, or applies the ability's effects. Per-target timers in
 * AffectedTargets stop the same character from being hit again within DuplicateEffectDelay. Update
 * destroys projectiles that are past their lifetime or range and advances those timers.
 */
using Photon.Deterministic;

namespace Quantum
{
    public class ProjectileAbilitySystem : SystemBase, 
        ISignalOnTriggerDynamicCharacterProjectile
    {
        public unsafe void OnTriggerDynamicCharacterProjectile(Frame f, Character* character, Projectile* projectile, 
            DynamicCollisionInfo info)
        {
            // prohibit hit by myself, unless the target rules name the caster (self or trap)
            var target = projectile->AbilitySpec.Target;
            // The caster can only be hit by its own projectile when the target rule is Self,
            // SelfOrEnemy or Trap.
            if (projectile->Source.Equals(character->EntityRef) && target != AbilityTarget.Self && target != AbilityTarget.SelfOrEnemy && target != AbilityTarget.Trap)
                return;

            // discard if not target
            if (TargetMatches(f, character, projectile) == false)
                return;

            // reflect and destroy projectile if reflectable
            if (projectile->ReflectedCount > 0 && character->Statistic.IsReflectable && character->Statistic.ReflectableCount > 0)
            {
                // The original is always destroyed here. A new one appears only if
                // ReflectProjectile's raycast finds this character.
                projectile->ReflectedCount--;
                character->Statistic.ReflectableCount--;
                ReflectProjectile(f, character, projectile, info);
                f.DestroyProjectile(projectile);
            }
            else
            {
                // Slots fill in order, so the first empty slot ends the used part of the table. A
                // known target still inside its delay returns early, with no effect and no
                // penetration used. If the table is full and the character is not in it, the
                // effects still apply.
                for (int i = 0; i < projectile->Fields.AffectedTargetsSize; i++)
                {
                    if (projectile->AffectedTargets(i)->Target == character->EntityRef)
                    {
                        if (projectile->AffectedTargets(i)->AffectedTimeElapsed < projectile->DuplicateEffectDelay)
                            return;

                        projectile->AffectedTargets(i)->AffectedTimeElapsed = 0;
                        break;
                    }
                    if (projectile->AffectedTargets(i)->Target == EntityRefCharacter.None)
                    {
                        projectile->AffectedTargets(i)->Target = character->EntityRef;
                        projectile->AffectedTargets(i)->AffectedTimeElapsed = FP._0;
                        break;
                    }
                }

                // apply ability effect
                var abilityEffects =
                    ((AbilityFormSpec)projectile->AbilitySpec.AbilityFormSpec).AbilityEffects;
                // Each effect of the ability's form is applied with the projectile's position and
                // its source character as the caster.
                for (int j = 0; j < abilityEffects.Count; j++)
                {
                    ((AbilityEffectSpec)abilityEffects[j]).ApplyToTarget(f,
                        projectile->Transform2D.Position,
                        f.GetCharacter(projectile->Source), character);
                }

                f.Events.OnProjectileHit(character->Transform2D.Position, info.ContactNormal,
                    (AssetRefAbilityFormSpec)projectile->AbilitySpec.AbilityFormSpec, 
                    projectile->Source, character->EntityRef);

                // The count is decremented before the check. For example, a count of 2 survives
                // the first hit with 1 and is destroyed on the second.
                if (--projectile->PenetratableCount < 1)
                {
                    f.DestroyProjectile(projectile);
                }
            }
        }

        /// <summary>
        /// Casts a ray from the projectile toward the character for the projectile's broad radius.
        /// At the hit on that character, it spawns a copy mirrored about the surface normal, with
        /// the character as its new source. It spawns nothing if the ray misses the character.
        /// </summary>
        private unsafe void ReflectProjectile(Frame f, Character* character, Projectile* projectile, DynamicCollisionInfo info)
        {
            var directionVector = (character->Transform2D.Position - projectile->Transform2D.Position).Normalized;

            var dynamicHits = f.Scene.Raycast(projectile->Transform2D.Position, directionVector, projectile->DynamicBody.GetShape().BroadRadius);
            {
                for (int i = 0; i < dynamicHits.Count; ++i)
                {
                    if (dynamicHits[i].Entity == character)
                    {
                        Projectile* reflectedProjectile = f.CreateProjectile();
                        reflectedProjectile->AbilitySpec = projectile->AbilitySpec;
                        var projectileSpec = (ProjectileFormSpec)projectile->AbilitySpec.AbilityFormSpec;
                        reflectedProjectile->DynamicBody.InitDynamic(projectileSpec.Shape, FP._1);
                        reflectedProjectile->DynamicBody.IsTrigger = true;
                        reflectedProjectile->Prefab.Current = projectileSpec.PrefabName;
                        reflectedProjectile->Transform2D.Position = dynamicHits[i].Point;
                        FPVector2 newDirection = FPVector2.Reflect(directionVector, dynamicHits[i].Normal);
                        reflectedProjectile->Transform2D.Rotation = FPVector2.RadiansSigned(FPVector2.Up, newDirection);
                        // Range is then measured from the reflecting character, not from the
                        // original caster.
                        reflectedProjectile->SpawnPosition = character->Transform2D.Position;
                        // ReflectionSpeed is a percentage; for example, 150 gives 1.5 times the
                        // spec speed.
                        FP reflectSpeed = character->Statistic.ReflectionSpeed * FP._0_01;
                        reflectedProjectile->DynamicBody.Velocity = (newDirection * projectileSpec.Speed) * reflectSpeed;
                        reflectedProjectile->Source = character->EntityRef;
                        reflectedProjectile->LifeTime = projectileSpec.LifeTime;
                        reflectedProjectile->PenetratableCount = projectileSpec.PenetratableCount;
                        reflectedProjectile->DuplicateEffectDelay = projectileSpec.DuplicateEffectDelay;
                        // The count was already decremented by the caller, so each reflection
                        // leaves one fewer for the next.
                        reflectedProjectile->ReflectedCount = projectile->ReflectedCount;
                        break;
                    }
                }
            }
        }

        private unsafe bool IsDuplicatedTarget()
        {
            return false;
        }

        /// <summary>
        /// Self and SelfOrEnemy match the caster itself. SelfOrEnemy and Enemy match any other
        /// team. SelfOrFriend matches the same team, caster included. Trap matches every character.
        /// Teams come from Statistic.Team, where each AI has its own.
        /// </summary>
        private unsafe bool TargetMatches(Frame f, Character* targetCharacter, Projectile* projectile)
        {
            var character = f.GetCharacter(projectile->Source);
            var target = projectile->AbilitySpec.Target;
            bool match = ((target == AbilityTarget.Self || target == AbilityTarget.SelfOrEnemy) && character == targetCharacter)
                || ((target == AbilityTarget.SelfOrEnemy || target == AbilityTarget.Enemy) && character->Statistic.Team != targetCharacter->Statistic.Team)
                || (target == AbilityTarget.SelfOrFriend && character->Statistic.Team == targetCharacter->Statistic.Team)
                || target == AbilityTarget.Trap;
            return match;
        }

        public override unsafe void Update(Frame f)
        {
            var iterator = f.GetAllProjectiles();
            while (iterator.Next())
            {
                var projectile = iterator.Current;
                // destroy the projectile if its lifetime is over
                // or if it's moved too far from its spawn position.
                if (projectile->LifeTime <= 0 || FPVector2.Distance(projectile->Transform2D.Position, projectile->SpawnPosition) > projectile->AbilitySpec.Range)
                {
                    f.DestroyProjectile(projectile);
                    continue;
                }
                // The lifetime is checked before it is reduced, so a projectile is removed on the
                // first update that sees zero or less.
                projectile->LifeTime = projectile->LifeTime - f.DeltaTime;

                // Only filled slots advance, which keeps this loop in step with the fill order
                // used on hits.
                for (int i = 0; i < projectile->Fields.AffectedTargetsSize; i++)
                {
                    if (projectile->AffectedTargets(i)->Target == EntityRefCharacter.None)
                        break;
                    projectile->AffectedTargets(i)->AffectedTimeElapsed += f.DeltaTime;
                }
            }
        }
    }
}
