/*
 * Drives the character, movement, ability, area-of-effect and AI systems through player input on a
 * running Match, and checks the results both in the frame and in the event log. Helpers send one
 * fresh button press, look for an event logged on the current frame, and compare fixed-point
 * values within a tolerance. These tests take 60 ticks as one second, so a half second is 30 ticks
 * and a quarter second is 15.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Deterministic;
using Quantum.Example;
using Xunit;

namespace Quantum.Tests
{
    /// <summary>
    /// CharacterSystem, CharacterMovementSystem, AbilitySystem, AreaOfEffectAbilitySystem and
    /// AISystem, run by the host. Player 0 plays CA_Mage: 0 Magic Bolt (projectile), 1 Meteor
    /// (area, 0.5 s cast), 2 Haste (direct, self), 3 Frost Field (area).
    /// </summary>
    public unsafe class SystemsTests
    {
        /// <summary>
        /// Player 0 lets go of every button for a tick, then gives this input for one tick.
        /// </summary>
        static void Once(Match m, Input input)
        {
            // An empty tick first releases every button, so the next tick registers a new press
            // rather than a held button, which would not count as pressed again.
            m.Input = (tick, player) => new Input();
            m.Tick();
            m.Input = (tick, player) => player == 0 ? input : new Input();
            m.Tick();
            // Input is left empty afterwards so later ticks do not keep holding the button.
            m.Input = (tick, player) => new Input();
        }

        static bool Has(List<string> events, Match m, string text)
        {
            // Events are logged as "tick Description", so only those from the frame just ticked
            // match; call this right after the tick in question.
            return events.Any(e => e.StartsWith($"{m.Frame.Number} {text}"));
        }

        static void Near(FP expected, FP actual, FP tolerance)
        {
            // When the tolerance is exceeded, the message names both values.
            Assert.True(FP.Abs(expected - actual) <= tolerance, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void HumanPlayerJoinsWithItsCharacterAtItsSpawner()
        {
            var m = TestKit.Start(out var events, players: 2, until: GameState.Ready);
            // Player 1 joins on this tick, and its character is created at its spawner with the
            // shipped prefab, team, stats and abilities.
            m.Tick();
            var c = TestKit.Human(m, 1);
            Assert.Equal(new FPVector2(-18, -4), c->Transform2D.Position);
            Assert.Equal(AssetLoader.ToFP(-1.35m), c->Transform2D.Rotation);
            Assert.Equal("PlayerFighter", c->Prefab.Current);
            Assert.True(c->DynamicBody.Enabled);
            Assert.Equal(1, c->Statistic.Team);
            Assert.Equal(320, c->Statistic.BaseStats((int)StatName.Hp)->CurrentValue.AsInt);
            Assert.Equal("123001", c->Abilities.AbilitySockets[0]->AbilitySpec.Guid);
            Assert.True(c->Abilities.AbilitySockets[3]->Owner == c->EntityRef);
            Assert.Contains(events, e => e == $"1 OnPlayerInGame Character=Character#{c->EntityRef._index}");

            // Data sent again makes no second character.
            m.Frame.SetRawRpc(1, RuntimePlayer.ToByteArray(m.Frame.GetPlayerData(1)));
            m.Tick();
            Assert.Equal(2, events.Count(e => e.Contains("OnPlayerInGame")));
            var count = 0;
            for (var it = m.Frame.GetAllCharacters(); it.Next();)
                count++;
            Assert.Equal(5, count);
        }

        [Fact]
        public void HumanMovesAndTurnsByInput()
        {
            // Human players only, with no computer fighters.
            var m = TestKit.Humans(1, out _);
            var c = TestKit.Human(m);
            var start = c->Transform2D.Position;
            // The input vector is not unit length; movement follows only its direction, and the
            // facing angle becomes the rotation unchanged.
            m.Input = (tick, player) => new Input { Movement = new FPVector2(3, 4), FacingAngle = 1 };
            TestKit.Run(m, 60);
            // MoveSpeed 5 for one second along (0.6, 0.8).
            Near(start.X + 3, c->Transform2D.Position.X, FP._0_01);
            Near(start.Y + 4, c->Transform2D.Position.Y, FP._0_01);
            Assert.Equal(FP._1, c->Transform2D.Rotation);
        }

        static FP Step(Match m, Character* c)
        {
            // Returns how far the character moved along Y during one tick.
            var y = c->Transform2D.Position.Y;
            m.Tick();
            return c->Transform2D.Position.Y - y;
        }

        [Fact]
        public void MovementStopsUnderCrowdControlOrDeathAndSlowsWhileCasting()
        {
            var m = TestKit.Start(out _, until: GameState.StartDone);
            var c = TestKit.Human(m);
            m.Input = (tick, player) => new Input { Movement = FPVector2.Up, FacingAngle = 1 };
            // The match has only reached StartDone, and at this point movement input has no
            // effect.
            Assert.Equal(FP._0, Step(m, c));

            m = TestKit.Humans(1, out _);
            c = TestKit.Human(m);
            m.Input = (tick, player) => new Input { Movement = FPVector2.Up, FacingAngle = 1 };
            var full = Step(m, c);
            // One tick at MoveSpeed 5 covers 5 × DeltaTime, checked within two raw FP units.
            Near(5 * m.Frame.DeltaTime, full, FP.FromRaw(2));
            // Rotation is zeroed so the stunned step also shows that facing input is ignored.
            c->Transform2D.Rotation = 0;
            c->Statistic.StunDebuffs = 1;
            Assert.Equal(FP._0, Step(m, c));
            Assert.Equal(FP._0, c->Transform2D.Rotation);
            c->Statistic.StunDebuffs = 0;
            c->Statistic.IsControlable = false;
            Assert.Equal(FP._0, Step(m, c));
            c->Statistic.IsControlable = true;
            c->IsDead = true;
            Assert.Equal(FP._0, Step(m, c));
            c->IsDead = false;

            // Meteor moves at 50 percent while it is cast.
            m.Input = (tick, player) => new Input { Movement = FPVector2.Up, Ability2 = true, AbilityTargetPosition = new FPVector2(0, -10) };
            // The first step starts the Meteor cast at socket index 1; the second step moves at
            // about half the free speed.
            Step(m, c);
            Assert.Equal(1, c->Abilities.CastingAbilityIndex);
            Near(full / 2, Step(m, c), FP.FromRaw(4));
        }

        [Fact]
        public void CastsProjectileAreaAndDirectAbilityByInput()
        {
            var m = TestKit.Humans(1, out var events);
            var c = TestKit.Human(m);
            var at = c->Transform2D.Position;
            var mana = c->Statistic.BaseStats((int)StatName.Mana);
            // Moving Frost Field (socket 3) into group 1 shows that a cast puts only its own group
            // on global cooldown: sockets 1 and 2 get the half second, while socket 3 keeps zero.
            c->Abilities.AbilitySockets[3]->GlobalCooldownGroup = 1;

            // Projectile: Magic Bolt towards the right.
            Once(m, new Input { Ability1 = true, AbilityTargetPosition = at + new FPVector2(10, 0) });
            Assert.True(Has(events, m, "OnAbilityExecuted Caster=Character#0 ExecutedAbilitySpec=103001"));
            var projectiles = m.Frame.GetAllProjectiles();
            Assert.True(projectiles.Next());
            var p = projectiles.Current;
            Assert.True(p->Source == c->EntityRef);
            // The bolt flies at 14 along +X toward the target, and the caster turns to face it.
            Near(14, p->DynamicBody.Velocity.X, FP._0_01);
            Near(0, p->DynamicBody.Velocity.Y, FP._0_01);
            Near(AssetLoader.ToFP(-1.5708m), c->Transform2D.Rotation, FP._0_01);
            Assert.Equal(195, mana->CurrentValue.AsInt);
            Assert.Equal(FP._2, c->Abilities.AbilitySockets[0]->CooldownTimeLeft);
            Assert.Equal(FP._0_50, c->Abilities.AbilitySockets[1]->GlobalCooldownTimeLeft);
            Assert.Equal(FP._0_50, c->Abilities.AbilitySockets[2]->GlobalCooldownTimeLeft);
            Assert.Equal(FP._0, c->Abilities.AbilitySockets[3]->GlobalCooldownTimeLeft);
            // 30 ticks let the half-second global cooldown run out before the next cast.
            TestKit.Run(m, 30);

            // Area: Meteor is cast for half a second, then lands on the target position.
            var spot = at + new FPVector2(0, 6);
            Once(m, new Input { Ability2 = true, AbilityTargetPosition = spot });
            Assert.True(Has(events, m, "OnAbilityCastingStart Caster=Character#0"));
            // While Meteor is still being cast, no area exists yet.
            Assert.False(m.Frame.GetAllAreaOfEffects().Next());
            // Ticks until the cast-done event appears on the current frame, for at most 40 ticks.
            for (var i = 0; i < 40 && !Has(events, m, "OnAbilityCastingDone"); i++)
                m.Tick();
            Assert.True(Has(events, m, "OnAbilityExecuted Caster=Character#0 ExecutedAbilitySpec=104001"));
            var areas = m.Frame.GetAllAreaOfEffects();
            Assert.True(areas.Next());
            // The area lands exactly on the aimed position and is owned by the caster.
            Assert.Equal(spot, areas.Current->Transform2D.Position);
            Assert.True(areas.Current->Source == c->EntityRef);
            Assert.Equal(165, mana->CurrentValue.AsInt);
            TestKit.Run(m, 30);

            // Direct: Haste puts its buff on the caster.
            Once(m, new Input { Ability3 = true });
            Assert.True(Has(events, m, "OnAbilityExecuted Caster=Character#0 ExecutedAbilitySpec=116001"));
            Assert.True(Has(events, m, "OnBuffApplied "));
            // The buff is the head of the caster's applied-buff list, and it raises the final
            // MoveSpeed from the 5 used above to 6.5.
            Assert.Equal("B_Haste", m.Frame.GetBuff(c->Statistic.AppliedBuffs.Head)->BuffSpec.Guid);
            Assert.Equal(AssetLoader.ToFP(6.5m), c->Statistic.BaseStats((int)StatName.MoveSpeed)->FinalValue);
        }

        [Fact]
        public void ACastProjectileFliesWhereItWasAimedNotWhereTheInputFaces()
        {
            var m = TestKit.Humans(2, out var events);
            var target = TestKit.Human(m);
            var caster = TestKit.Human(m, 1);
            target->Transform2D.Position = new FPVector2(-10, 16);
            caster->Transform2D.Position = new FPVector2(-10, 10);
            // Player 1 plays CA_Ranger: 3 is Fireball, cast for half a second, aimed north while
            // its input faces south-west all along.
            m.Input = (tick, player) => player == 1 ? new Input { Ability4 = true, FacingAngle = FP._2, AbilityTargetPosition = target->Transform2D.Position } : new Input();
            // 90 ticks cover the half-second cast and a flight of six units.
            TestKit.Run(m, 90);
            Assert.Contains(events, e => e.Contains("OnProjectileHit") && e.Contains("AbilityFormSpec=F_Fireball") && e.Contains("Target=Character#0"));
        }

        [Fact]
        public void EachRefusalReasonIsReportedAndSpendsNothing()
        {
            var m = TestKit.Humans(2, out var events);
            var c = TestKit.Human(m);
            var other = TestKit.Human(m, 1);
            var spot = c->Transform2D.Position + new FPVector2(0, 5);
            // Each refusal is one fresh press, followed by a check for the matching
            // OnFailedToUseAbility on that frame.
            void Refused(AbilityFailedReason reason, Input input)
            {
                Once(m, input);
                Assert.True(Has(events, m, $"OnFailedToUseAbility Reason={reason} "), reason.ToString());
            }

            c->IsDead = true;
            Refused(AbilityFailedReason.Dead, new Input { Ability1 = true });
            c->IsDead = false;
            c->Statistic.StunDebuffs = 1;
            Refused(AbilityFailedReason.CrowdControlled, new Input { Ability1 = true });
            c->Statistic.StunDebuffs = 0;

            // A Meteor cast in progress makes the next press fail with Casting.
            Once(m, new Input { Ability2 = true, AbilityTargetPosition = spot });
            Refused(AbilityFailedReason.Casting, new Input { Ability1 = true, AbilityTargetPosition = spot });
            for (var i = 0; i < 40 && !Has(events, m, "OnAbilityCastingDone"); i++)
                m.Tick();
            // Right after the cast ends the press fails with PostCastingDelay; 20 ticks later
            // Meteor is refused for its own cooldown instead.
            Refused(AbilityFailedReason.PostCastingDelay, new Input { Ability1 = true, AbilityTargetPosition = spot });
            TestKit.Run(m, 20);
            Refused(AbilityFailedReason.Cooldown, new Input { Ability2 = true, AbilityTargetPosition = spot });

            Once(m, new Input { Ability1 = true, AbilityTargetPosition = spot });
            // Magic Bolt has just started the global cooldown, so Haste is refused for it; the 31
            // ticks that follow outlast that 30-tick half second.
            Refused(AbilityFailedReason.GlobalCooldown, new Input { Ability3 = true });
            TestKit.Run(m, 31);

            var mana = c->Statistic.BaseStats((int)StatName.Mana);
            var left = mana->CurrentValue;
            // With mana at zero, Haste is refused for its cost; the value is restored afterwards.
            mana->CurrentValue = 0;
            Refused(AbilityFailedReason.NotEnoughResource, new Input { Ability3 = true });
            mana->CurrentValue = left;

            // Shield Bash, a direct ability that needs an opponent within 9.
            var socket = c->Abilities.AbilitySockets[2];
            socket->AbilitySpec = DB.FindAsset<AbilitySpec>("108001");
            // Without a Target the press fails with TargetReqired; aimed at the other human, who
            // stands farther than 9 away, it fails with OutOfRange.
            Refused(AbilityFailedReason.TargetReqired, new Input { Ability3 = true });
            Refused(AbilityFailedReason.OutOfRange, new Input { Ability3 = true, Target = other->EntityRef });
            // None of the refusals started a cooldown or took mana.
            Assert.Equal(FP._0, socket->CooldownTimeLeft);
            Assert.Equal(left, mana->CurrentValue);
            // Nine refusals were sent, one for each reason from Dead to OutOfRange, and each
            // logged exactly one failure event.
            Assert.Equal(9, events.Count(e => e.Contains("OnFailedToUseAbility")));
        }

        [Fact]
        public void StunCancelsTheCastButKeepsItsCost()
        {
            var m = TestKit.Humans(1, out var events);
            var c = TestKit.Human(m);
            Once(m, new Input { Ability2 = true, AbilityTargetPosition = c->Transform2D.Position });
            // The stun lands on the tick after the cast began, so the cast is cancelled partway
            // through.
            c->Statistic.StunDebuffs = 1;
            m.Tick();
            Assert.True(Has(events, m, "OnAbilityCastCancel Caster=Character#0"));
            Assert.Equal(-1, c->Abilities.CastingAbilityIndex);
            c->Statistic.StunDebuffs = 0;
            TestKit.Run(m, 60);
            Assert.DoesNotContain(events, e => e.Contains("OnAbilityExecuted"));
            Assert.False(m.Frame.GetAllAreaOfEffects().Next());
            // The mana spent at cast start is not refunded and Meteor's cooldown keeps running,
            // even though no area was made.
            Assert.Equal(170, c->Statistic.BaseStats((int)StatName.Mana)->CurrentValue.AsInt);
            Assert.True(c->Abilities.AbilitySockets[1]->CooldownTimeLeft > 0);
        }

        [Fact]
        public void AreaTicksOnOpponentsInItsRadiusThenExpires()
        {
            var m = TestKit.Humans(3, out var events);
            // Assets for this test: a damage of 1; an area of radius 3 that waits a quarter
            // second, lives 1 second and has Tick 4; and an opponent-targeted spec of range 20
            // with no cost.
            DB.Add(new VitalControlAbilityEffect { Guid = "T_Hit", TargetVital = StatName.Hp, ControlType = VitalControlType.Damage, StaticAmount = 1, ValueCalculation = new List<StatBasedCalculation>() });
            DB.Add(new AreaOfEffectFormSpec { Guid = "T_Area", Radius = 3, LifeTime = 1, Delay = FP._0_25, ExecuteImmediate = false, Tick = 4,
                AbilityEffects = new List<AbilityEffectSpecLink> { new AbilityEffectSpecLink { Guid = "T_Hit" } } });
            DB.Add(new AbilitySpec { Guid = "T_Spec", Range = 20, Target = AbilityTarget.Opponent, AbilityFormSpec = new AbilityFormSpecLink { Guid = "T_Area" },
                ResourceConsumeCalculation = new List<StatBasedCalculation>() });
            var c = TestKit.Human(m);
            var near = TestKit.Human(m, 1);
            // Player 1 stands 2 units from the caster, inside the radius of 3.
            near->Transform2D.Position = c->Transform2D.Position + new FPVector2(2, 0);
            c->Abilities.AbilitySockets[0]->AbilitySpec = DB.FindAsset<AbilitySpec>("T_Spec");

            Once(m, new Input { Ability1 = true, AbilityTargetPosition = near->Transform2D.Position });
            // Hit times are counted in frames from the end of the cast press.
            var cast = m.Frame.Number;
            var hits = new List<int>();
            var alive = 0;
            for (var i = 0; i < 100; i++)
            {
                // This is checked before each tick, so alive counts the ticks on which the area
                // existed.
                if (m.Frame.GetAllAreaOfEffects().Next())
                    alive++;
                m.Tick();
                if (Has(events, m, "OnVitalControl SourceCharacter=Character#0 TargetCharacter=Character#1 TargetStat=Hp ControlType=Damage"))
                    hits.Add(m.Frame.Number - cast);
            }
            // A quarter second of delay, then a tick every quarter second, the last as LifeTime
            // runs out; the caster and the opponent out of the radius are not hit.
            Assert.Equal(new[] { 32, 47, 62, 77 }, hits);
            // Hits 15 ticks apart match the quarter-second interval; the area is present on 77
            // loop passes, ending with its last hit.
            Assert.Equal(77, alive);
            // Only four damage events appear in the whole log, so no one else was struck.
            Assert.Equal(4, events.Count(e => e.Contains("ControlType=Damage")));
        }

        [Fact]
        public void ComputerFightersActThroughTheirStateMachineOnlyWhileGaming()
        {
            var m = TestKit.Start(out var events, until: GameState.StartDone);
            // Before Gaming, every computer fighter stays in S_Idle with its navigation agent off,
            // even after 60 ticks.
            TestKit.Run(m, 60);
            for (var it = m.Frame.GetAllCharacters(); it.Next();)
            {
                var c = it.Current;
                Assert.True(!c->IsAI || c->FSM.CurrentState.Guid == "S_Idle" && !c->NavMeshAgent.IsActive);
            }

            while (m.State != GameState.Gaming)
                m.Tick();
            TestKit.Run(m, 600);
            for (var it = m.Frame.GetAllCharacters(); it.Next();)
            {
                var c = it.Current;
                if (!c->IsAI)
                    continue;
                Assert.NotEqual("S_Idle", c->FSM.CurrentState.Guid);
                // After 600 ticks of Gaming, every computer fighter has left S_Idle and moved off
                // its spawner's position, with the spawner chosen by player number modulo 10.
                Assert.NotEqual(m.Frame.Global->PlayerSpawners((int)c->Player % 10)->SpawnPosition, c->Transform2D.Position);
            }
            // A fighter casts again once its CastDelay has run down.
            var casts = events.Where(e => e.Contains("OnAbilityExecuted")).Select(e => e.Split(' ')[2]).ToList();
            Assert.Contains(casts.GroupBy(x => x), g => g.Count() >= 2);
        }
    }
}
