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
            m.Input = (tick, player) => new Input();
            return m;
        }

        [Fact]
        public void LavaGivesItsDebuffOnceWhileItLasts()
        {
            var m = Humans(out var events);
            var c = TestKit.Human(m);
            c->Transform2D.Position = new FPVector2(0, 0);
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
            TestKit.Run(m, 60);

            // Magic Bolt: 20 damage, pierces nobody, so it is gone after the one hit.
            Assert.Single(events, e => e.Contains("OnProjectileHit") && e.Contains("Target=Character#1"));
            Assert.DoesNotContain(events, e => e.Contains("OnProjectileHit") && e.Contains("Target=Character#0"));
            Assert.True(target->Statistic.BaseStats((int)StatName.Hp)->CurrentValue < hp);
            Assert.Equal(caster->EntityRef, target->Statistic.LastHitCharacter);
            var projectiles = m.Frame.GetAllProjectiles();
            Assert.False(projectiles.Next());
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
            m.Frame.Signals.ControlVital(caster, dead, StatName.Hp, VitalControlType.Damage, 1000, false, false);
            Assert.True(dead->IsDead);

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
            TestKit.Run(m, 151);

            // CS_Mage has HpRegen 8: 2 Hp a heal, credited to the character itself.
            Assert.Equal((FP)102, hp->CurrentValue);
            Assert.Equal((FP)2, TestKit.Human(m)->TotalHeals);
        }
    }
}
