/*
 * Drives the computer fighters' state-machine decisions and actions inside a started match, then
 * checks positions, navigation targets, states, stats and logged events. Fighters gathers the
 * frame's characters into an array. Duel cuts the field down to one living computer fighter facing
 * the human. Enter registers a state with a single action and switches a fighter into it. Each
 * Fact builds on these helpers, sets positions directly, and then ticks, so every distance in the
 * asserts follows from coordinates written just before it.
 */
using System.Collections.Generic;
using Photon.Deterministic;
using Quantum.Example;
using Xunit;

namespace Quantum.Tests
{
    /// <summary>
    /// The computer fighters' actions and decisions, in a match started to Gaming.
    /// </summary>
    public unsafe class AITests
    {
        /// <summary>
        /// Copies the frame's characters into an array of five in iterator order, so each index
        /// names the same character for the whole Fact. The size matches the five fighters the
        /// Facts index, and a frame with fewer characters leaves trailing nulls.
        /// </summary>
        static Character*[] Fighters(Match m)
        {
            var fighters = new Character*[5];
            int n = 0;
            for (var it = m.Frame.GetAllCharacters(); it.Next();)
                fighters[n++] = it.Current;
            return fighters;
        }

        // The first computer fighter; the others are dead, the human stands still.
        static Character* Duel(Match m, out Character* human)
        {
            Character* ai = null;
            foreach (var c in Fighters(m))
            {
                // Only the first computer fighter the loop meets is kept, and every later one is
                // marked dead. Closest-character lookups from the kept fighter can then find only
                // the human.
                if (c->IsAI && ai == null)
                    ai = c;
                else if (c->IsAI)
                    c->IsDead = true;
            }
            human = TestKit.Human(m);
            return ai;
        }

        // Puts the fighter into a new state with only this action and these transitions.
        static State Enter(Match m, Character* c, string guid, Action action, params Transition[] transitions)
        {
            // The action is registered first so its Guid can be linked, then the state itself.
            // ChangeState below looks the state up by Guid, so both Adds must run before it.
            var state = TestKit.Add(new State { Guid = guid, actions = new[] { new ActionLink { Guid = TestKit.Add(action).Guid } }, transitions = transitions });
            StateMachinesManager.ChangeState(new StateLink { Guid = guid }, m.Frame, c);
            return state;
        }

        [Fact]
        public void ClosestCharacterSkipsSelfAndTheDead()
        {
            var m = TestKit.Start(out _);
            var c = Fighters(m);
            for (int i = 0; i < 5; i++)
                c[i]->Transform2D.Position = new FPVector2(2 * i * i - 1, 0); // -1, 1, 7, 17, 31
            // With c[1] at 1 dead, the nearest living character to c[0] at -1 is c[2] at 7, so the
            // distance is 7 − (−1) = 8.
            c[1]->IsDead = true;
            var closest = FSMHelper.GetClosestCharacter(m.Frame, c[0], out var distance);
            Assert.True(closest == c[2]);
            Assert.Equal(8, distance);

            // With every other character dead there is nothing to return: the lookup gives null
            // and reports a distance of 0.
            c[2]->IsDead = c[3]->IsDead = c[4]->IsDead = true;
            Assert.True(FSMHelper.GetClosestCharacter(m.Frame, c[0], out distance) == null);
            Assert.Equal(0, distance);
        }

        [Fact]
        public void AttackRangeAndTooCloseReadTheClosestLivingCharacter()
        {
            var m = TestKit.Start(out _);
            var ai = Duel(m, out var human);
            var inRange = new InAttackRangeDecision();
            var tooClose = new TooCloseDecision();
            ai->Transform2D.Position = new FPVector2(0, 10);

            // With the AI at (0,10) and the human at (0,2), the distance is 8 and counts as in
            // range. The next step moves the human 0.01 further, to 8.01, which is out, so the
            // range ends at 8 inclusive.
            human->Transform2D.Position = new FPVector2(0, 2);
            Assert.True(inRange.Decide(m.Frame, ai));
            Assert.False(tooClose.Decide(m.Frame, ai));
            human->Transform2D.Position = new FPVector2(0, 2) - new FPVector2(0, FP._0_01);
            Assert.False(inRange.Decide(m.Frame, ai));

            // At (0,6) the distance is 4: in range and not too close. At 0.01 nearer, 3.99, it is
            // too close, so the too-close limit sits at 4.
            human->Transform2D.Position = new FPVector2(0, 6);
            Assert.True(inRange.Decide(m.Frame, ai));
            Assert.False(tooClose.Decide(m.Frame, ai));
            human->Transform2D.Position = new FPVector2(0, 6) + new FPVector2(0, FP._0_01);
            Assert.True(tooClose.Decide(m.Frame, ai));

            // A dead human leaves no living character to measure against, and both decisions then
            // answer false.
            human->IsDead = true;
            Assert.False(inRange.Decide(m.Frame, ai));
            Assert.False(tooClose.Decide(m.Frame, ai));
        }

        [Fact]
        public void FollowChasesTheClosestWithTheNavAgentReAimingEveryUpdateRatio()
        {
            var m = TestKit.Start(out _);
            var ai = Duel(m, out var human);
            ai->Transform2D.Position = new FPVector2(-10, 10);
            human->Transform2D.Position = new FPVector2(10, 10);
            Enter(m, ai, "T_Chase", new FollowAction { Guid = "T_Follow" });
            // Deactivating the agent and zeroing the counter puts the chase into the stopped state
            // that the first-tick comment relies on.
            ai->NavMeshAgent._active = false;
            ai->NavMeshTimeCounter = 0;

            m.Tick(); // a stopped agent aims at once
            Assert.Equal(new FPVector2(10, 10), ai->NavMeshAgent.Target);
            human->Transform2D.Position = new FPVector2(10, 0);
            // After the human moves, the target is still the old one 5 ticks later and the new one
            // 20 ticks later. The re-aim therefore comes after the fifth and by the twentieth tick
            // following the first aim.
            TestKit.Run(m, 5);
            Assert.Equal(new FPVector2(10, 10), ai->NavMeshAgent.Target);
            TestKit.Run(m, 15);
            Assert.Equal(new FPVector2(10, 0), ai->NavMeshAgent.Target);
            human->Transform2D.Position = new FPVector2(10, -4); // the counter starts again
            TestKit.Run(m, 5);
            Assert.Equal(new FPVector2(10, 0), ai->NavMeshAgent.Target);
            // Leaving x = −10 shows the agent actually moves the fighter rather than only storing
            // a target.
            Assert.True(ai->Transform2D.Position.X > -10);
        }

        /// <summary>
        /// The destinations a dodge target is accepted from: the corners and edge midpoints of the
        /// square spanning ±24, plus three points on the diagonal near the centre.
        /// </summary>
        static readonly FPVector2[] Edges = {
            new FPVector2(0, 24), new FPVector2(24, 24), new FPVector2(24, 0), new FPVector2(24, -24), new FPVector2(0, -24), new FPVector2(-24, -24),
            new FPVector2(-24, 0), new FPVector2(-24, 24), new FPVector2(4, -4), new FPVector2(0, 0), new FPVector2(-4, 4) };

        [Fact]
        public void DodgeRunsToAnArenaEdgeAndEndsOnArrivalOrAfterThreeSeconds()
        {
            var m = TestKit.Start(out _);
            var ai = Duel(m, out _);
            // An action-free end state; Assert.Same later compares against this exact instance.
            var done = TestKit.Add(new State { Guid = "T_Done", actions = new ActionLink[0] });
            // While WaitDodgeTime holds, the fighter stays in the dodge; when it returns false,
            // the transition moves it to T_Done.
            var waitDodge = new Transition { decision = new DecisionLink { Guid = TestKit.Add(new WaitDodgeTimeDecision { Guid = "T_WaitDodge" }).Guid }, falseState = new StateLink { Guid = "T_Done" } };
            ai->Transform2D.Position = new FPVector2(10, 10);
            // A speed of 10000 with a 0.1 stopping distance lets the agent reach any edge in one
            // tick, so arrival and the exit to T_Done both show after the second tick.
            ai->NavMeshAgent.AgentConfig = TestKit.Add(new NavMeshAgentConfig { Guid = "T_Fast", Speed = 10000, StoppingDistance = FP._0_10 });
            ai->NavMeshAgent._active = false;
            var dodge = Enter(m, ai, "T_Dodge", new DodgeAction { Guid = "T_DodgeAction" }, waitDodge);

            // The first tick chooses the edge and the second carries the fighter there.
            m.Tick();
            var edge = ai->NavMeshAgent.Target;
            Assert.Contains(edge, Edges);
            m.Tick();
            Assert.True(FPVector2.Distance(ai->Transform2D.Position, edge) <= FP._0_10);
            Assert.Same(done, ai->FSM.CurrentState);

            // An agent that cannot arrive gives up after three seconds.
            ai->Transform2D.Position = new FPVector2(10, 10);
            // A config with only a Guid keeps the NavMeshAgentConfig defaults, under which the
            // fighter does not arrive, so only the time limit can end the dodge.
            ai->NavMeshAgent.AgentConfig = TestKit.Add(new NavMeshAgentConfig { Guid = "T_Stuck" });
            StateMachinesManager.ChangeState(new StateLink { Guid = "T_Dodge" }, m.Frame, ai);
            // 170 ticks falls short of three seconds at 60 ticks a second and 190 goes past it.
            // The state must therefore still be the dodge after the first run and T_Done after the
            // second.
            TestKit.Run(m, 170);
            Assert.Same(dodge, ai->FSM.CurrentState);
            TestKit.Run(m, 20);
            Assert.Same(done, ai->FSM.CurrentState);
        }

        [Fact]
        public void AHitFighterTurnsOnItsAttacker()
        {
            var m = TestKit.Start(out _);
            var ai = Duel(m, out var human);
            var f = m.Frame;
            // One point of Hp damage with no stat-based part, so each application barely changes
            // Hp and its source alone decides who counts as the attacker.
            var hit = TestKit.Add(new VitalControlAbilityEffect { Guid = "T_Hit", TargetVital = StatName.Hp, ControlType = VitalControlType.Damage, StaticAmount = 1, ValueCalculation = new List<StatBasedCalculation>() });
            var revenge = new RevengeDecision();
            ai->Transform2D.Position = new FPVector2(0, 10);
            human->Transform2D.Position = new FPVector2(0, 4);

            hit.ApplyToTarget(f, ai->Transform2D.Position, ai, ai); // hurting itself is no attack
            Assert.False(revenge.Decide(f, ai));
            // With the human as source and the AI as target, the AI records the human as
            // LastHitTarget, which RevengeDecision then reads.
            hit.ApplyToTarget(f, ai->Transform2D.Position, human, ai);
            Assert.True(ai->LastHitTarget == human->EntityRef);
            Assert.True(revenge.Decide(f, ai));

            // The attacker is attacked even when another fighter stands closer.
            Character* other = null;
            foreach (var c in Fighters(m))
                if (c->IsAI && c != ai)
                    other = c;
            // Duel marked this fighter dead. Reviving it at (0,8) puts it 2 units from the AI,
            // nearer than the human at 6.
            other->IsDead = false;
            other->Transform2D.Position = new FPVector2(0, 8);
            var form = TestKit.Add(new DirectFormSpec { Guid = "T_Strike", AbilityEffects = new List<AbilityEffectSpecLink> { new AbilityEffectSpecLink { Guid = "T_Hit" } } });
            var strike = TestKit.Add(new AbilitySpec { Guid = "T_StrikeAbility", Range = 10, Target = AbilityTarget.Opponent, AbilityFormSpec = new AbilityFormSpecLink { Guid = form.Guid }, ResourceConsumeCalculation = new List<StatBasedCalculation>() });
            // Every socket carries the strike, so whichever socket AttackAction picks uses a
            // 10-range opponent ability with the T_Hit effect.
            for (int i = 0; i < 4; i++)
                ai->Abilities.AbilitySockets[i]->AbilitySpec = strike;
            var humanHp = StatusSystem.GetStat(human, StatName.Hp)->CurrentValue;
            var otherHp = StatusSystem.GetStat(other, StatName.Hp)->CurrentValue;
            new AttackAction().Act(f, ai);
            Assert.True(StatusSystem.GetStat(human, StatName.Hp)->CurrentValue < humanHp);
            // Only the human's Hp drops while the nearer fighter's stays the same, so the attack
            // followed LastHitTarget rather than distance.
            Assert.Equal(otherHp, StatusSystem.GetStat(other, StatName.Hp)->CurrentValue);

            // An attacker out of reach, or dead, is forgotten.
            human->Transform2D.Position = new FPVector2(0, 2) - new FPVector2(0, FP._0_01);
            // At 8.01 the human is just beyond the 8-unit reach seen in the range Fact. The
            // decision fails and resets LastHitTarget to None.
            Assert.False(revenge.Decide(f, ai));
            Assert.True(ai->LastHitTarget == EntityRefCharacter.None);
            human->Transform2D.Position = new FPVector2(0, 4);
            // The human is recorded as attacker again first, so the final false comes from its
            // death alone and not from an already cleared target.
            hit.ApplyToTarget(f, ai->Transform2D.Position, human, ai);
            human->IsDead = true;
            Assert.False(revenge.Decide(f, ai));
        }

        [Fact]
        public void ALoneFighterKeepsItsAimAndFiresNothing()
        {
            var m = TestKit.Start(out var events);
            var ai = Duel(m, out var human);
            human->IsDead = true;
            var rotation = ai->Transform2D.Rotation;
            // cast marks how many events existed before the switch, so the check below looks only
            // at events raised afterwards.
            var cast = events.Count;
            ai->NavMeshAgent._active = false;
            // Attack: look and attack with no one left, then the chase: follow and look.
            StateMachinesManager.ChangeState(new StateLink { Guid = "S_Attack" }, m.Frame, ai);
            // Within 30 ticks the shipped S_Attack state must hand over to S_Chase. An unchanged
            // rotation and no OnAbility event show that neither looking nor attacking acted
            // without a target.
            TestKit.Run(m, 30);
            Assert.Equal("S_Chase", ai->FSM.CurrentState.Guid);
            Assert.Equal(rotation, ai->Transform2D.Rotation);
            Assert.DoesNotContain(events.GetRange(cast, events.Count - cast), e => e.Contains("OnAbility"));
        }
    }
}
