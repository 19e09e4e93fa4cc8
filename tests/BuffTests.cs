/*
 * Exercises the buff system through frame signals and checks stats, the applied-buff list and
 * logged events against values worked out from the same formulas. Mod and Burn register specs
 * built on the spot. Apply raises ApplyBuff and then runs the end-of-frame cleanup. The small
 * readers take final stat values and the head of the target's AppliedBuffs, a linked list kept
 * through Head, Tail, Count and each buff's NextBuffRef. Time passes with TestKit.Run, and a
 * Duration of 1 runs out between 55 and 65 ticks.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Deterministic;
using Quantum.Example;
using Xunit;
using static Quantum.AttributeName;
using static Quantum.StackType;
using static Quantum.StatName;
using static Quantum.StatisticCalculation.CalculationMethod;

namespace Quantum.Tests
{
    /// <summary>
    /// Buffs of every spec class through the ApplyBuff signal, and damage through
    /// VitalControlAbilityEffect, between two human fighters in the Connecting state (a is player
    /// 0, b player 1). The specs are built here, not taken from the shipped data.
    /// </summary>
    public unsafe class BuffTests
    {
        static Match Setup(out List<string> events, out Character* a, out Character* b)
        {
            var m = TestKit.Humans(2, out events);
            a = TestKit.Human(m, 0);
            b = TestKit.Human(m, 1);
            return m;
        }

        /// <summary>
        /// Each spec changes only AttackPower, by one flat and one percentage amount. BuffTypeID
        /// defaults to the Guid, so specs compete by type only when typeId is passed. The returned
        /// spec is the registered object, so Facts change its Duration or add attribute modifiers
        /// before applying it.
        /// </summary>
        static StatModifyBuffSpec Mod(string guid, int flat, int percent = 0, StackType stack = Independent, short max = 1,
            InfluenceType type = InfluenceType.Positive, short weight = 0, string typeId = null)
        {
            return TestKit.Add(new StatModifyBuffSpec
            {
                Guid = guid, BuffTypeID = typeId ?? guid, InfluenceType = type, Duration = 1, StackType = stack, MaxStack = max, BuffWeight = weight,
                StatFlatModifiers = new List<StatData> { new StatData { StatName = AttackPower, BaseValue = flat } },
                StatPercentageModifiers = new List<StatData> { new StatData { StatName = AttackPower, BaseValue = percent } },
                AttributeFlatModifiers = new List<AttributeData>(),
                AttributePercentageModifiers = new List<AttributeData>()
            });
        }

        // Damages Mana 4 times in 1 s by staticAmount plus percent of the source's stat.
        static StatBasedVitalControlEffectOverTimeBuffSpec Burn(string guid, StackType stack, int staticAmount, StatName stat, int percent)
        {
            // Multiplicative with modulus percent takes that percent of the source's stat. For
            // example, 10 on an AttackPower of 30 adds 3 to the static amount each tick. MaxStack
            // 2 caps the stacks.
            return TestKit.Add(new StatBasedVitalControlEffectOverTimeBuffSpec
            {
                Guid = guid, BuffTypeID = guid, StackType = stack, MaxStack = 2, Duration = 1, Tick = 4, StaticAmount = staticAmount,
                TargetVital = Mana, ControlType = VitalControlType.Damage,
                ValueCalculation = new List<StatBasedCalculation> { new StatBasedCalculation { StatToUseCalculation = stat, method = Multiplicative, modulus = percent } }
            });
        }

        // As a system raises it in a tick: buffs removed on the way are destroyed at the frame's end.
        static void Apply(Match m, BuffSpec spec, Character* source, Character* target)
        {
            m.Frame.Signals.ApplyBuff(spec, target->Transform2D.Position, source, target);
            m.Frame.PostSimulateCleanup();
        }

        static FP Final(Character* c, StatName stat) => StatusSystem.GetStat(c, stat)->FinalValue;

        static FP AP(Character* c) => Final(c, AttackPower);

        /// <summary>
        /// Writing FinalValue as well as BaseValue makes the new value what Final reads straight
        /// away.
        /// </summary>
        static void Set(Character* c, StatName stat, FP value) => StatusSystem.GetStat(c, stat)->BaseValue = StatusSystem.GetStat(c, stat)->FinalValue = value;

        static int Count(Character* c) => c->Statistic.AppliedBuffs.Count;

        /// <summary>
        /// An emptied list must show no count and neither a head nor a tail link. Checking all
        /// three catches a list that was counted down but left linked.
        /// </summary>
        static bool Empty(Character* c) => Count(c) == 0 && c->Statistic.AppliedBuffs.Head == EntityRefBuff.None && c->Statistic.AppliedBuffs.Tail == EntityRefBuff.None;

        static Buff* Head(Match m, Character* c) => m.Frame.GetBuff(c->Statistic.AppliedBuffs.Head);

        /// <summary>
        /// Reads the per-tick amount the head buff holds, which presumes the head is an over-time
        /// buff.
        /// </summary>
        static FP PerTick(Match m, Character* c) => Head(m, c)->AffectedBuffObjective.ObjectiveData.EffectOverTime.AmountPerTick;

        /// <summary>
        /// Swaps in a collector for the log sink and restores the old sink in finally, so a
        /// throwing action cannot leave later code logging into this list.
        /// </summary>
        static List<string> Logged(System.Action action)
        {
            var lines = new List<string>();
            var sink = Log.Sink;
            Log.Sink = lines.Add;
            try { action(); } finally { Log.Sink = sink; }
            return lines;
        }

        [Fact]
        public void StatModifyAppliesItsModifiersAndExpiryRemovesAndUndoesThem()
        {
            var m = Setup(out var events, out var a, out var b);
            var spec = Mod("T_Mod", 10, 50);
            spec.AttributeFlatModifiers.Add(new AttributeData { AttributeName = Strength, BaseValue = 4 });
            spec.AttributePercentageModifiers.Add(new AttributeData { AttributeName = Strength, BaseValue = 100 });
            var ap = AP(b);
            var strength = StatusSystem.GetAttribute(b, Strength);
            var str = strength->FinalValue;

            Apply(m, spec, a, b);
            var buff = Head(m, b);
            Assert.True(b->Statistic.AppliedBuffs.Tail == buff->EntityRef && buff->Source == a->EntityRef);
            // Flat applies before percentage: with AttackPower 20, (20 + 10) × 150% = 45. The
            // attribute gets (str + 4) × 200% the same way.
            Assert.Equal((ap + 10) * 3 / 2, AP(b));
            Assert.Equal((str + 4) * 2, strength->FinalValue);

            var buffRef = buff->EntityRef;
            // A Duration of 1 has not run out after 55 ticks and has after 65. At that point the
            // buff entity is destroyed and both values return to their start.
            TestKit.Run(m, 55);
            Assert.Equal(1, Count(b));
            TestKit.Run(m, 10);
            Assert.True(Empty(b));
            Assert.False(m.Frame.BuffExists(buffRef));
            Assert.Equal(ap, AP(b));
            Assert.Equal(str, strength->FinalValue);
            Assert.Contains(events, e => e.Contains("OnBuffApplied"));
            Assert.Contains(events, e => e.Contains("OnBuffRemoved"));
        }

        [Fact]
        public void StackableStacksPerSourceUpToMaxStackThenOnlyResetsItsTimer()
        {
            var m = Setup(out _, out var a, out var b);
            var spec = Mod("T_Stack", 5, stack: Stackable, max: 3);
            spec.Duration = 2;
            var ap = AP(b);
            Apply(m, spec, a, b);
            Apply(m, spec, a, b);
            TestKit.Run(m, 30);
            // The first two applications from a stack into one buff. This third one, 30 ticks
            // later, reaches MaxStack 3 and resets TimeLeft to the full 2, giving three stacks of
            // 5 for +15.
            Apply(m, spec, a, b);
            var buff = Head(m, b);
            Assert.Equal(1, Count(b));
            Assert.Equal(3, buff->StackAmount);
            Assert.Equal(spec.Duration, buff->TimeLeft);
            Assert.Equal(ap + 15, AP(b));

            TestKit.Run(m, 30);
            // At MaxStack a further application adds no stack but still resets the timer.
            Apply(m, spec, a, b);
            Assert.Equal(3, buff->StackAmount);
            Assert.Equal(spec.Duration, buff->TimeLeft);

            Apply(m, spec, b, b); // another source's stacks are its own buff
            Assert.Equal(2, Count(b));
            // The new buff from b holds one stack, so the total is +15 + 5 = +20.
            Assert.Equal(ap + 20, AP(b));
            // 130 ticks is more than the 120 of a 2-second duration counted from either buff's
            // last renewal.
            TestKit.Run(m, 130);
            Assert.Equal(0, Count(b));
            Assert.Equal(ap, AP(b));
        }

        [Fact]
        public void RemovingOneStackUndoesThatStacksModifiers()
        {
            var m = Setup(out _, out var a, out var b);
            var spec = Mod("T_Unstack", 3, stack: Stackable, max: 3);
            var ap = AP(b);
            Apply(m, spec, a, b);
            Apply(m, spec, a, b);
            Assert.Equal(ap + 6, AP(b));

            // RemoveBuffCheckStack takes off one stack at a time: 2 stacks (+6) drop to 1 (+3),
            // and removing the last stack removes the buff and unlinks it.
            m.Frame.Signals.RemoveBuffCheckStack(Head(m, b), b);
            Assert.Equal(1, Head(m, b)->StackAmount);
            Assert.Equal(ap + 3, AP(b));
            m.Frame.Signals.RemoveBuffCheckStack(Head(m, b), b);
            Assert.True(Empty(b));
            Assert.Equal(ap, AP(b));
        }

        [Fact]
        public void SuperiorBuffReplacesTheInferiorOfItsType()
        {
            var m = Setup(out _, out var a, out var b);
            var weak = Mod("T_Weak", 5, stack: GeneralSuperior, weight: 1, typeId: "Might");
            var strong = Mod("T_Strong", 20, stack: GeneralSuperior, weight: 2, typeId: "Might");
            var ap = AP(b);
            Apply(m, weak, a, b);
            // GeneralSuperior compares BuffWeight within a BuffTypeID across sources. The weight-2
            // spec replaces the weight-1 one, and the weaker spec applied afterwards is refused,
            // leaving one buff worth +20.
            Apply(m, strong, b, b); // general: the type's buff from any source competes
            Assert.Same(strong, Head(m, b)->BuffSpec);
            Apply(m, weak, a, b);
            Assert.Same(strong, Head(m, b)->BuffSpec);
            Assert.Equal(1, Count(b));
            Assert.Equal(ap + 20, AP(b));

            var own = Mod("T_Own", 1, stack: IndividuallySuperior);
            Apply(m, own, a, b);
            // T_Own is its own type. Under IndividuallySuperior the copies from a and b do not
            // compete, so both stay beside the strong buff, three buffs in all.
            Apply(m, own, b, b); // individual: only the same source's buff competes
            Assert.Equal(3, Count(b));

            // Another spec class under the same type cannot be compared: the old buff stays.
            var stun = TestKit.Add(new StunCrowdControlBuffSpec { Guid = "T_Stun", BuffTypeID = "Might", StackType = GeneralSuperior, Duration = 1 });
            // The stun's spec class cannot be weighed against the stat modifier, so it is not
            // applied: the count stays 3 and no stun is counted.
            Assert.Contains(Logged(() => Apply(m, stun, a, b)), l => l.Contains("Cannot compare"));
            Assert.Equal(3, Count(b));
            Assert.Equal(0, b->Statistic.StunDebuffs);
        }

        [Fact]
        public void OverTimeSuperiorityComputesTheIncomingAmountFromItsSource()
        {
            var m = Setup(out _, out var a, out var b);
            // A static amount of 0 plus 100% of Resistance makes the per-tick amount equal to the
            // source's Resistance at the moment of application.
            var burn = Burn("T_Burn", GeneralSuperior, 0, Resistance, 100);
            Set(a, Resistance, 10);
            Set(b, Resistance, 30);
            Apply(m, burn, a, b);
            Assert.Equal(10, PerTick(m, b));
            // From b, 30 beats the stored 10 and replaces a's buff.
            Apply(m, burn, b, b);
            Assert.Equal(30, PerTick(m, b));
            Set(b, Resistance, 5);
            Set(a, Resistance, 20);
            // a now offers 20, which is compared with the stored 30 and not with b's current 5, so
            // b's buff stays.
            Apply(m, burn, a, b);
            Assert.True(Head(m, b)->Source == b->EntityRef);
            Set(a, Resistance, 40);
            // 40 beats 30, so a's buff takes over: still one buff, now ticking 40.
            Apply(m, burn, a, b);
            Assert.Equal(1, Count(b));
            Assert.True(Head(m, b)->Source == a->EntityRef);
            Assert.Equal(40, PerTick(m, b));
        }

        [Fact]
        public void ImmunityClearsAndRefusesDebuffsButNotBuffs()
        {
            var m = Setup(out var events, out var a, out var b);
            var curse = Mod("T_Curse", 5, type: InfluenceType.Debuff);
            var bless = Mod("T_Bless", 7);
            curse.Duration = bless.Duration = 5;
            var ap = AP(b);
            Apply(m, curse, a, b);
            Apply(m, bless, a, b);
            // A debuff subtracts its flat amount: the curse's −5 and the bless's +7 leave +2.
            Assert.Equal(ap + 2, AP(b));

            Apply(m, TestKit.Add(new ImmunityBuffSpec { Guid = "T_Shield", BuffTypeID = "Shield", Duration = 1, clearDebuffs = true }), b, b);
            Assert.True(b->Statistic.IsImmuned);
            // clearDebuffs removes the curse at once, leaving the bless and the shield: two buffs
            // and +7.
            Assert.Equal(2, Count(b));
            Assert.Equal(ap + 7, AP(b));
            Apply(m, curse, a, b);
            Apply(m, bless, a, b);
            // While immune, the curse is refused but a second Independent bless is added, giving 3
            // buffs and +14.
            Assert.Equal(3, Count(b));
            Assert.Equal(ap + 14, AP(b));
            m.Tick();
            // The OnImmuned event is looked for only after a tick has been simulated.
            Assert.Contains(events, e => e.Contains("OnImmuned"));

            // 65 ticks ends the one-second immunity while the 5-second blesses remain, so a new
            // curse gives +14 − 5 = +9.
            TestKit.Run(m, 65);
            Assert.False(b->Statistic.IsImmuned);
            Apply(m, curse, a, b);
            Assert.Equal(ap + 9, AP(b));
            Apply(m, TestKit.Add(new ImmunityBuffSpec { Guid = "T_Ward", BuffTypeID = "Ward", Duration = 1 }), b, b);
            Assert.True(b->Statistic.IsImmuned);
            Assert.Equal(ap + 9, AP(b)); // without clearDebuffs the debuff stays
        }

        [Fact]
        public void StunAndKnockBackTakeControlAndGiveItBack()
        {
            var m = Setup(out _, out var a, out var b);
            var stun = TestKit.Add(new StunCrowdControlBuffSpec { Guid = "T_Stun", BuffTypeID = "Stun", Duration = 1 });
            var push = TestKit.Add(new KnockBackCrowdControlBuffSpec { Guid = "T_Push", BuffTypeID = "Push", Duration = FP._0_50, knockBackForce = 10 });
            Apply(m, stun, a, b);
            Apply(m, stun, a, b);
            // Each stun application is counted separately in StunDebuffs, so two give 2.
            Assert.Equal(2, b->Statistic.StunDebuffs);

            var start = b->Transform2D.Position;
            // Applying from a point 1 unit to b's left pushes b along +x. The speed is
            // knockBackForce reduced by Resistance percent; for example, Resistance 20 gives 10 ×
            // 0.8 = 8.
            m.Frame.Signals.ApplyBuff(push, start - new FPVector2(1, 0), a, b);
            Assert.False(b->Statistic.IsControlable);
            Assert.Equal(new FPVector2(10 * (1 - Final(b, Resistance) * FP._0_01), 0), b->DynamicBody.Velocity);
            // After 20 ticks b has moved right and, with the stuns still on, has no control.
            TestKit.Run(m, 20);
            Assert.True(b->Transform2D.Position.X > start.X);
            Assert.False(b->Statistic.IsControlable);

            // By 70 ticks the one-second stuns and the half-second push are over, so control
            // returns and the stun count is back at 0.
            TestKit.Run(m, 50);
            Assert.True(b->Statistic.IsControlable);
            Assert.Equal(0, b->Statistic.StunDebuffs);
        }

        [Fact]
        public void OverTimeSpecsTickAmountPerTickTimesStacks()
        {
            var m = Setup(out _, out var a, out var b);
            var burn = Burn("T_Burn", Stackable, 2, AttackPower, 10);
            var drain = TestKit.Add(new AttributeBasedVitalControlEffectOverTimeBuffSpec
            {
                Guid = "T_Drain", BuffTypeID = "Drain", Duration = 1, Tick = 2, ExecuteImmediate = true, StaticAmount = 1,
                TargetVital = Mana, ControlType = VitalControlType.Damage,
                ValueCalculation = new List<AttributeBasedCalculation> { new AttributeBasedCalculation { AttributeToUseCalculation = Intelligence, method = Additive, modulus = 3 } }
            });
            var mana = StatusSystem.GetStat(b, Mana);
            var start = mana->CurrentValue;
            // Burn ticks are computed from the source a: 2 plus 10% of a's AttackPower, so
            // AttackPower 30 gives 5. The drain adds modulus 3 to a's Intelligence and then its
            // static 1.
            var burnTick = 2 + AP(a) * 10 / 100; // from the source's statistic
            var drainTick = 1 + (StatusSystem.GetAttribute(a, Intelligence)->FinalValue + 3);
            Apply(m, burn, a, b);
            Apply(m, burn, a, b);
            Apply(m, drain, a, b);

            m.Tick(); // ExecuteImmediate ticks at once
            Assert.Equal(start - drainTick, mana->CurrentValue);
            // By 20 ticks one burn tick has landed, worth two stacks.
            TestKit.Run(m, 19);
            Assert.Equal(start - drainTick - burnTick * 2, mana->CurrentValue);
            // After 80 ticks both buffs are over. The drain ticked twice and the burn four times
            // at two stacks, and a's dealt total matches b's received total.
            TestKit.Run(m, 60);
            Assert.Equal(drainTick * 2 + burnTick * 2 * 4, b->TotalDamageReveiced);
            Assert.Equal(drainTick * 2 + burnTick * 2 * 4, a->TotalDamageDealt);
            Assert.Equal(0, Count(b));
        }

        [Fact]
        public void StackingAnOverTimeBuffBelowMaxStackRestartsItsTicks()
        {
            var m = Setup(out _, out var a, out var b);
            var burn = Burn("T_Restack", Stackable, 2, AttackPower, 10);
            Apply(m, burn, a, b);
            TestKit.Run(m, 40); // two of its four ticks
            var start = b->TotalDamageReveiced;
            // The second application raises the stack to 2 and restarts both the count of four
            // ticks and the duration, so the buff outlives the first application's end.
            Apply(m, burn, a, b);
            var burnTick = PerTick(m, b);

            // 55 ticks after restacking, three of the new four ticks have landed at two stacks and
            // the buff remains. Ten more ticks bring the fourth and remove the buff.
            TestKit.Run(m, 55);
            Assert.Equal(1, Count(b));
            Assert.Equal(start + burnTick * 2 * 3, b->TotalDamageReveiced);
            TestKit.Run(m, 10);
            Assert.Equal(start + burnTick * 2 * 4, b->TotalDamageReveiced);
            Assert.Equal(0, Count(b));
        }

        [Fact]
        public void BuffApplicationOverTimeAppliesItsBuffsFromItsSourceEachTick()
        {
            var m = Setup(out _, out var a, out var b);
            var rage = Mod("T_Rage", 2, stack: Stackable, max: 5);
            rage.Duration = 5;
            var links = new List<BuffSpecLink> { new BuffSpecLink { Guid = "T_Rage" } };
            var ap = AP(b);
            // The totem applies the rage spec on each of its three ticks, each time with a as
            // source, so rage stacks to 3 for +6.
            Apply(m, TestKit.Add(new BuffApplicationEffectOverTimerBuffSpec { Guid = "T_Totem", BuffTypeID = "Totem", Duration = 1, Tick = 3, buffToApply = links }), a, b);
            // 90 ticks passes the totem's one second but not the rage's five.
            TestKit.Run(m, 90);
            var buff = Head(m, b);
            Assert.Equal(1, Count(b)); // the totem has gone, its rage stays
            Assert.Same(rage, buff->BuffSpec);
            Assert.True(buff->Source == a->EntityRef);
            Assert.Equal(3, buff->StackAmount);
            Assert.Equal(ap + 6, AP(b));
        }

        [Fact]
        public void RemoveAllBuffsTakesEveryBuffOffAndUndoesIt()
        {
            var m = Setup(out var events, out var a, out var b);
            var mod = Mod("T_Mod", 5, stack: Stackable, max: 3);
            var ap = AP(b);
            Apply(m, mod, a, b);
            Apply(m, mod, a, b);
            Apply(m, TestKit.Add(new StunCrowdControlBuffSpec { Guid = "T_Stun", BuffTypeID = "Stun", Duration = 1 }), a, b);
            Apply(m, TestKit.Add(new ImmunityBuffSpec { Guid = "T_Shield", BuffTypeID = "Shield", Duration = 1 }), b, b);
            var refs = new List<EntityRefBuff>();
            for (var r = b->Statistic.AppliedBuffs.Head; r != EntityRefBuff.None; r = m.Frame.GetBuff(r)->NextBuffRef)
                refs.Add(r);
            // The two mod applications share one buff, so with the stun and the shield there are
            // three entries, walked from Head through NextBuffRef.
            Assert.Equal(3, refs.Count);

            m.Frame.Signals.RemoveAllBuffs(b);
            // The cleanup destroys the removed entities, as in Apply. After it, every effect has
            // been undone: AttackPower, the stun count and immunity.
            m.Frame.PostSimulateCleanup();
            Assert.True(Empty(b));
            Assert.All(refs, r => Assert.False(m.Frame.BuffExists(r)));
            Assert.Equal(ap, AP(b));
            Assert.Equal(0, b->Statistic.StunDebuffs);
            Assert.False(b->Statistic.IsImmuned);
            m.Tick();
            Assert.Contains(events, e => e.Contains("OnAllBuffRemoved"));
        }

        [Fact]
        public void VitalControlEffectDamagesFromTheSourcesStatisticAndCritsByItsMultiplier()
        {
            var m = Setup(out var events, out var a, out var b);
            var hit = TestKit.Add(new VitalControlAbilityEffect
            {
                Guid = "T_Hit", TargetVital = Hp, ControlType = VitalControlType.Damage, StaticAmount = 10,
                ValueCalculation = new List<StatBasedCalculation> { new StatBasedCalculation { StatToUseCalculation = AttackPower, method = Multiplicative, modulus = 100 } }
            });
            var hp = StatusSystem.GetStat(b, Hp);
            // Multiplicative with modulus 100 adds all of a's AttackPower: with AttackPower 20,
            // one hit deals 10 + 20 = 30.
            var plain = 10 + AP(a);
            Set(a, eCriticalChance, 0);
            hit.ApplyToTarget(m.Frame, b->Transform2D.Position, a, b);
            Assert.Equal(hp->FinalValue - plain, hp->CurrentValue);

            // A chance of 100 crits on every roll.
            Set(a, eCriticalChance, 100);
            // A multiplier of 50 adds half: 30 becomes 45, matching plain × 3 / 2.
            Set(a, eCriticalMultiply, 50);
            for (int i = 0; i < 300; i++)
            {
                // Hp is refilled before each hit, so each hit is measured from full Hp and never
                // stops at zero. The 300 rolls check that no roll misses the crit.
                hp->CurrentValue = hp->FinalValue;
                hit.ApplyToTarget(m.Frame, b->Transform2D.Position, a, b);
                Assert.Equal(hp->FinalValue - plain * 3 / 2, hp->CurrentValue);
            }
            m.Tick();
            Assert.Contains(events, e => e.Contains("OnVitalControl") && e.Contains("IsCritical=True"));
        }

        [Fact]
        public void DisplayPrintsTheBuffsAndStatisticTheCharacterHolds()
        {
            var m = Setup(out _, out var a, out var b);
            var mod = Mod("T_Mod", 7);
            // The percentage modifier is swapped to MoveSpeed, so AttackPower appears only among
            // the flat modifiers, which the section checks below tell apart.
            mod.StatPercentageModifiers[0] = new StatData { StatName = MoveSpeed, BaseValue = 30 };
            mod.AttributePercentageModifiers.Add(new AttributeData { AttributeName = Strength, BaseValue = 40 });
            Apply(m, mod, a, b);
            // With no stat part, the burn ticks only its static 3.
            Apply(m, Burn("T_Burn", Independent, 3, AttackPower, 0), a, b);
            var lines = Logged(() =>
            {
                StatusSystem.DisplayBuffInfo(m.Frame, b->Player, b->Statistic);
                StatusSystem.DisplayStatistic(m.Frame, b->Player, b->Statistic);
            });

            // The first captured line is the buff dump and the second the statistic dump.
            var buffs = lines[0];
            Assert.Contains("[Count] 2", buffs);
            // The percentage section runs from its heading to the burn's heading. AttackPower must
            // appear before that section and not inside it.
            int percentage = buffs.IndexOf("[Percentage Modifier]"), burn = buffs.IndexOf("[Buff] T_Burn");
            Assert.Contains("[StatModifier Name] AttackPower", buffs.Substring(0, percentage));
            var listed = buffs.Substring(percentage, burn - percentage);
            Assert.DoesNotContain("AttackPower", listed);
            Assert.Contains("[StatModifier Name] MoveSpeed", listed);
            Assert.Contains("[StatModifier Value] 30", listed);
            Assert.Contains("[AttributModifier Name] Strength", listed);
            Assert.Contains("[AmountPerTick] 3", buffs.Substring(burn));

            // In the statistic dump, a stat's Final line sits three lines below its name and its
            // flat modifier four lines below.
            var stats = lines[1].Split('\n').Select(l => l.Trim()).ToList();
            int i = stats.IndexOf("[StatsName] AttackPower");
            Assert.Equal($"[Final] {AP(b)}", stats[i + 3]);
            Assert.Equal("[FlatModifier] 7", stats[i + 4]);
        }
    }
}
