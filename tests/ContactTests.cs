/*
 * Runs the full scene with human players and checks what contacts and timers do: lava applying its
 * debuff, projectiles hitting opponents, casters or reflecting targets, and periodic Hp
 * regeneration. Humans fixes every player's input to a default Input, so nothing moves or casts
 * except through signals raised here. Shot registers a custom projectile ability in player 0's
 * first socket. Results are read from logged event strings, matched on event names and labels such
 * as Character#1.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Deterministic;
using Quantum.Example;
using Xunit;

namespace Quantum.Tests
{
    /// <summary>
    /// The physics scene's contacts as the systems receive them (lava, projectile hits), and
    /// health regeneration, with two human players in the Connecting state.
    /// </summary>
    public unsafe class ContactTests
    {
        static Match Humans(out List<string> events)
        {
            var m = TestKit.Humans(2, out events);
            // Returning a fresh default Input for each tick and player keeps both players idle, so
            // only the positions and signals set in each Fact shape the outcome.
            m.Input = (tick, player) => new Input();
            return m;
        }

        [Fact]
        public void LavaGivesItsDebuffOnceWhileItLasts()
        {
            var m = Humans(out var events);
            var c = TestKit.Human(m);
            c->Transform2D.Position = new FPVector2(0, 0);
            // 150 ticks is the 2.5 s that the comment below refers to.
            TestKit.Run(m, 150);

            // Standing on the lava for 2.5 s of its 3 s debuff: one copy, which keeps ticking.
            Assert.Single(events, e => e.Contains("OnBuffApplied Buff=LavaDebuff"));
            Assert.Contains(events, e => e.Contains("OnEffectAppliedFromBuff Buff=LavaDebuff"));
            Assert.Equal(1, c->Statistic.AppliedBuffs.Count);

            // Once it has run out, a character still on the lava gets it again.
            TestKit.Run(m, 60);
            Assert.Contains(events, e => e.Contains("OnBuffRemoved Buff=LavaDebuff"));
            Assert.Equal(2, events.Count(e => e.Contains("OnBuffApplied Buff=LavaDebuff")));
        }

        [Fact]
        public void ProjectileHitsTheOpponentOnceAndNotItsCaster()
        {
            var m = Humans(out var events);
            var caster = TestKit.Human(m, 0);
            var target = TestKit.Human(m, 1);
            caster->Transform2D.Position = new FPVector2(-10, 10);
            target->Transform2D.Position = new FPVector2(-10, 16);
            var hp = target->Statistic.BaseStats((int)StatName.Hp)->CurrentValue;

            m.Frame.Signals.UseAbility(0, caster, target, target->Transform2D.Position);
            // 60 ticks, one second, leaves time for the shot to fly 6 units and hit.
            TestKit.Run(m, 60);

            // Magic Bolt: 20 damage, pierces nobody, so it is gone after the one hit.
            Assert.Single(events, e => e.Contains("OnProjectileHit") && e.Contains("Target=Character#1"));
            Assert.DoesNotContain(events, e => e.Contains("OnProjectileHit") && e.Contains("Target=Character#0"));
            Assert.True(target->Statistic.BaseStats((int)StatName.Hp)->CurrentValue < hp);
            // The hit records its caster as the target's last hitter.
            Assert.Equal(caster->EntityRef, target->Statistic.LastHitCharacter);
            var projectiles = m.Frame.GetAllProjectiles();
            // An iterator with nothing to yield shows the projectile entity is gone.
            Assert.False(projectiles.Next());
        }

        // Player 0's first ability becomes a still projectile with this target and reflection count.
        static void Shot(Character* caster, AbilityTarget target, short maxReflection)
        {
            // DB.Add registers the assets so the Guid links between effect, form and spec resolve.
            // The form has a one-second lifetime, a radius of 0.5 and one penetration.
            DB.Add(new VitalControlAbilityEffect { Guid = "T_Hit", TargetVital = StatName.Hp, ControlType = VitalControlType.Damage, StaticAmount = 5, ValueCalculation = new List<StatBasedCalculation>() });
            DB.Add(new ProjectileFormSpec { Guid = "T_Shot", LifeTime = 1, Shape = new DynamicShapeConfig { CircleRadius = FP._0_50 }, PenetratableCount = 1, MaxReflection = maxReflection,
                AbilityEffects = new List<AbilityEffectSpecLink> { new AbilityEffectSpecLink { Guid = "T_Hit" } } });
            DB.Add(new AbilitySpec { Guid = "T_ShotSpec", Range = 20, Target = target, AbilityFormSpec = new AbilityFormSpecLink { Guid = "T_Shot" }, ResourceConsumeCalculation = new List<StatBasedCalculation>() });
            // The spec is fetched back by Guid, so the socket holds the registered asset.
            caster->Abilities.AbilitySockets[0]->AbilitySpec = DB.FindAsset<AbilitySpec>("T_ShotSpec");
        }

        [Fact]
        public void TrapHitsItsCaster()
        {
            var m = Humans(out var events);
            var caster = TestKit.Human(m, 0);
            Shot(caster, AbilityTarget.Trap, 0);
            // A trap has no target character and is placed at the caster's own position, so the
            // caster is the one it touches within 5 ticks.
            m.Frame.Signals.UseAbility(0, caster, null, caster->Transform2D.Position);
            TestKit.Run(m, 5);
            Assert.Single(events, e => e.Contains("OnProjectileHit") && e.Contains("Target=Character#0"));
        }

        [Fact]
        public void AReflectorWithNoReflectionLeftIsHit()
        {
            var m = Humans(out var events);
            var caster = TestKit.Human(m, 0);
            var target = TestKit.Human(m, 1);
            // Half a unit away, the target overlaps the 0.5-radius shot from the start.
            target->Transform2D.Position = caster->Transform2D.Position + new FPVector2(0, FP._0_50);
            target->Statistic.IsReflectable = true;
            Shot(caster, AbilityTarget.Opponent, 1);
            m.Frame.Signals.UseAbility(0, caster, target, target->Transform2D.Position);
            TestKit.Run(m, 5);
            Assert.Single(events, e => e.Contains("OnProjectileHit") && e.Contains("Target=Character#1"));
            // The single hit on player 1 and a ReflectableCount of 0 show the shot was not turned
            // back.
            Assert.Equal(0, target->Statistic.ReflectableCount);
        }

        [Fact]
        public void ProjectilePassesADeadHumanAndHitsTheLivingBehindIt()
        {
            var m = TestKit.Humans(3, out var events);
            var caster = TestKit.Human(m, 0);
            var dead = TestKit.Human(m, 1);
            var target = TestKit.Human(m, 2);
            caster->Transform2D.Position = new FPVector2(-10, 10);
            dead->Transform2D.Position = new FPVector2(-10, 15);
            target->Transform2D.Position = new FPVector2(-10, 19);
            var hp = target->Statistic.BaseStats((int)StatName.Hp)->CurrentValue;
            // 1000 damage through the signal kills the middle player before the shot is cast.
            m.Frame.Signals.ControlVital(caster, dead, StatName.Hp, VitalControlType.Damage, 1000, false, false);
            Assert.True(dead->IsDead);

            // The dead player stands 5 units along the path and the target 9. No hit on the dead
            // player and one hit on the target show the shot passed through.
            m.Frame.Signals.UseAbility(0, caster, target, target->Transform2D.Position);
            TestKit.Run(m, 60);
            Assert.DoesNotContain(events, e => e.Contains("OnProjectileHit") && e.Contains("Target=Character#1"));
            Assert.Single(events, e => e.Contains("OnProjectileHit") && e.Contains("Target=Character#2"));
            Assert.True(target->Statistic.BaseStats((int)StatName.Hp)->CurrentValue < hp);
        }

        [Fact]
        public void HealthRegeneratesAQuarterOfHpRegenEveryTwoAndAHalfSeconds()
        {
            var m = Humans(out var events);
            var hp = TestKit.Human(m)->Statistic.BaseStats((int)StatName.Hp);
            hp->CurrentValue = 100;
            // 151 ticks covers one 2.5 s period (150 ticks) but not a second, so exactly one heal
            // of 8 / 4 = 2 lands.
            TestKit.Run(m, 151);

            // CS_Mage has HpRegen 8: 2 Hp a heal, credited to the character itself.
            Assert.Equal((FP)102, hp->CurrentValue);
            Assert.Equal((FP)2, TestKit.Human(m)->TotalHeals);
        }
    }
}
