/*
 * Keeps each character's stats, attributes and applied buffs in step inside the deterministic
 * frame. Initialisation copies base values from the player's statistic data. Buffs live as frame
 * entities chained into a doubly linked list on the target's Statistic, and ApplyNewBuff and
 * UnLinkBuffFromStatistic keep its Head, Tail and Count in step. Every add, stack change or
 * removal lets the buff spec apply or undo its values first and then calls RefreshStatistic to
 * recompute final values. Update ticks timers and effect-over-time objectives for the frame's
 * buffs, and ControlVital applies damage or healing, death and kill counts; the Display methods
 * only build log text.
 */
using System.Text;
using System.Collections.Generic;
using Photon.Deterministic;

namespace Quantum
{
    public partial class StatusSystem : SystemBase, ISignalOnCharacterInitialised, ISignalApplyBuff, ISignalRemoveBuff, ISignalRemoveBuffCheckStack, ISignalRemoveBuffs, ISignalRemoveBuffsCheckStack, ISignalRemoveAllBuffs, ISignalControlVital
    {
        /// <summary>
        /// ApplyCharacterStatisticRef must come first, because both base-value passes read the
        /// CharacterStatistic that it assigns from the player data.
        /// </summary>
        public unsafe void OnCharacterInitialised(Frame f, Quantum.Character* character)
        {
            ApplyCharacterStatisticRef(f, character);
            ApplyBaseStats(f, character);
            ApplyBaseAttributes(f, character);
        }

        /// <summary>
        /// Takes team and statistic data from the owning player's data and clears the last hitter,
        /// so kill credit in ControlVital starts from no one.
        /// </summary>
        private unsafe void ApplyCharacterStatisticRef(Frame f, Quantum.Character* character)
        {
            var playerData = f.GetPlayerData(character->Player);
            character->Statistic.LastHitCharacter = EntityRefCharacter.None;
            character->Statistic.Team = playerData.Team;
            character->Statistic.CharacterStatistic = playerData.CharacterStatistic;

            // reset to defaults
            character->Statistic.StunDebuffs = 0;
            character->Statistic.IsControlable = true;
            character->Statistic.IsImmuned = false;
        }

        /// <summary>
        /// Copies each configured base stat into the slot indexed by its StatName, with base and
        /// final starting equal; vital stats also start full, so a base of 100 gives a current
        /// value of 100. Slots not listed in the data keep whatever they held.
        /// </summary>
        private unsafe void ApplyBaseStats(Frame f, Quantum.Character* character)
        {
            for (int i = 0; i < character->Statistic.CharacterStatistic.BaseStats.Count; i++)
            {
                var baseStat = character->Statistic.CharacterStatistic.BaseStats[i];
                var statOverride = character->Statistic.BaseStats((int)baseStat.StatName);
                statOverride->BaseValue = baseStat.BaseValue;
                statOverride->FinalValue = baseStat.BaseValue;
                statOverride->IsVital = baseStat.IsVital;
                if (statOverride->IsVital)
                    statOverride->CurrentValue = baseStat.BaseValue;
            }
        }

        /// <summary>
        /// Same pass for attributes, which have no current value, so only base and final are set.
        /// </summary>
        private unsafe void ApplyBaseAttributes(Frame f, Quantum.Character* character)
        {
            for (int i = 0; i < character->Statistic.CharacterStatistic.BaseAttributes.Count; i++)
            {
                var baseAttribute = character->Statistic.CharacterStatistic.BaseAttributes[i];
                var attributeOverride = character->Statistic.BaseAttributes((int)baseAttribute.AttributeName);
                attributeOverride->BaseValue = baseAttribute.BaseValue;
                attributeOverride->FinalValue = baseAttribute.BaseValue;
            }
        }

        /// <summary>
        /// Both lookups index the fixed slots by the enum's integer value, the same indexing that
        /// the base-value passes and RefreshStatistic use.
        /// </summary>
        public static unsafe Quantum.Stat* GetStat(Quantum.Character* character, StatName statName)
        {
            return character->Statistic.BaseStats((int)statName);
        }

        public static unsafe Quantum.Attribute* GetAttribute(Quantum.Character* character, AttributeName attributeName)
        {
            return character->Statistic.BaseAttributes((int)attributeName);
        }

        /// <summary>
        /// Chooses between stacking onto, refreshing, replacing or adding a buff according to the
        /// incoming spec's StackType. A spec of any other stack type goes straight to adding a new
        /// buff.
        /// </summary>
        public unsafe void ApplyBuff(Frame f, BuffSpec buffSpec, FPVector2 buffPosition, Quantum.Character* sourceCharacter, Quantum.Character* targetCharacter)
        {
            // Immunity only blocks debuffs; other influence types still land on an immune target.
            if (targetCharacter->Statistic.IsImmuned && buffSpec.InfluenceType == InfluenceType.Debuff)
            {
                f.Events.OnImmuned(targetCharacter->EntityRef);
                return;
            }

            // Looks for the first applied buff with the same source, the same BuffTypeID and a
            // stackable spec. That buff either gains a stack or, once at MaxStack, has its data
            // and timer reset. With no match the loop ends and a new buff is added below.
            if (buffSpec.StackType == StackType.Stackable)
            {
                EntityRefBuff buffRef = targetCharacter->Statistic.AppliedBuffs.Head;
                while (buffRef != EntityRefBuff.None)
                {
                    var buff = f.GetBuff(buffRef);
                    // The next link is read before any continue, so skipped entries still advance
                    // the walk.
                    buffRef = buff->NextBuffRef;

                    // different owner, check next item
                    if (sourceCharacter->EntityRef != buff->Source)
                        continue;

                    // same buff different type
                    if (buff->BuffSpec.BuffTypeID != buffSpec.BuffTypeID)
                        continue;

                    // not stackable
                    if (buff->BuffSpec.StackType != StackType.Stackable)
                        continue;

                    // reset stacks and timers
                    if (buff->StackAmount >= buff->BuffSpec.MaxStack)
                    {
                        // At the cap the stack count stays as it is: MaxStack 3 with 3 stacks only
                        // restarts the timer and the buff data.
                        ResetBuff(f, buffSpec, buff, targetCharacter);
                        return;
                    }

                    StackBuff(f, buff, targetCharacter);
                    return;
                }
            }
            else if (buffSpec.StackType == StackType.IndividuallySuperior || buffSpec.StackType == StackType.GeneralSuperior)
            {
                bool shouldApply = true;
                EntityRefBuff buffRef = targetCharacter->Statistic.AppliedBuffs.Head;
                while (buffRef != EntityRefBuff.None)
                {
                    var buff = f.GetBuff(buffRef);
                    buffRef = buff->NextBuffRef;

                    if (buff->BuffSpec.BuffTypeID != buffSpec.BuffTypeID)
                        continue;

                    // different owner, check next item
                    if (buffSpec.StackType == StackType.IndividuallySuperior && sourceCharacter->EntityRef != buff->Source)
                        continue;

                    // remove this and apply new one
                    if (!buff->BuffSpec.IsSuperior(f, buff, buffSpec, sourceCharacter))
                    {
                        // The old buff is removed before the new one is added, so its values are
                        // undone first and the list never holds both.
                        RemoveBuff(f, buff, targetCharacter);
                        ApplyNewBuff(f, buffPosition, buffSpec, sourceCharacter, targetCharacter);
                    }

                    // Whether the buff was replaced or kept, a match ends the search and skips the
                    // final ApplyNewBuff, so the incoming buff is added at most once.
                    shouldApply = false;
                    break;
                }

                if (!shouldApply)
                    return;
            }

            ApplyNewBuff(f, buffPosition, buffSpec, sourceCharacter, targetCharacter);
        }

        /// <summary>
        /// Creates the buff, links it at the tail of the target's applied buffs and applies its
        /// values.
        /// </summary>
        private unsafe void ApplyNewBuff(Frame f, FPVector2 buffPosition, BuffSpec buffSpec, Quantum.Character* sourceCharacter, Quantum.Character* targetCharacter)
        {
            // The timer is filled from Duration and the data is allocated before linking, so the
            // buff is complete by the time ApplyToCharacter and the signals see it.
            var buff = f.CreateBuff();
            buff->BuffSpec = buffSpec;
            buff->Source = sourceCharacter->EntityRef;
            buff->Target = targetCharacter->EntityRef;
            buff->Transform2D.Position = buffPosition;
            buff->StackAmount = 1;
            buff->TimeLeft = buffSpec.Duration;
            buffSpec.AllocateBuffData(f, buff);

            // Link at the tail
            buff->PrevBuffRef = targetCharacter->Statistic.AppliedBuffs.Tail;
            // An empty list has no tail, so the new buff also becomes the head; otherwise the old
            // tail is pointed forward to it.
            if (buff->PrevBuffRef != EntityRefBuff.None)
                f.GetBuff(buff->PrevBuffRef)->NextBuffRef = buff->EntityRef;
            else
                targetCharacter->Statistic.AppliedBuffs.Head = buff->EntityRef;
            targetCharacter->Statistic.AppliedBuffs.Tail = buff->EntityRef;
            targetCharacter->Statistic.AppliedBuffs.Count += 1;

            // The spec applies its values before RefreshStatistic runs, so the recomputed final
            // values include them.
            buffSpec.ApplyToCharacter(f, buff);
            RefreshStatistic(&targetCharacter->Statistic);
            f.Signals.OnBuffApplied(buff, targetCharacter);
            f.Events.OnBuffApplied(buff->EntityRef, targetCharacter->EntityRef);
        }

        /// <summary>
        /// Values are applied per stack, so they are undone before the stack grows and applied
        /// again after; the timer restarts, and the objective (ticks, elapsed time) with it.
        /// </summary>
        private unsafe void StackBuff(Frame f, Buff* buff, Quantum.Character* target)
        {
            buff->BuffSpec.RemoveFromCharacter(f, buff);
            buff->StackAmount++;
            buff->TimeLeft = buff->BuffSpec.Duration;
            buff->BuffSpec.AllocateBuffData(f, buff);
            buff->BuffSpec.ApplyToCharacter(f, buff);
            RefreshStatistic(&target->Statistic);
        }

        /// <summary>
        /// Keeps the stack count and the applied values as they are. Only the buff data and the
        /// timer start over: the data is allocated from the incoming spec, and the timer is taken
        /// from the existing buff's spec.
        /// </summary>
        private unsafe void ResetBuff(Frame f, BuffSpec baseSpecToReset, Buff* appliedBuff, Quantum.Character* target)
        {
            baseSpecToReset.AllocateBuffData(f, appliedBuff);
            appliedBuff->TimeLeft = appliedBuff->BuffSpec.Duration;
        }

        /// <summary>
        /// Moves the target's Head or Tail when the buff sits at either end, then joins its
        /// neighbours to each other. The buff's own Prev and Next links are never changed here, so
        /// every check reads the original neighbours. A lone buff leaves both Head and Tail at
        /// None.
        /// </summary>
        private unsafe void UnLinkBuffFromStatistic(Frame f, Buff* buff, Statistic* statistic)
        {
            // First one
            if (buff->PrevBuffRef == EntityRefBuff.None)
            {
                if (buff->NextBuffRef != EntityRefBuff.None)
                {
                    statistic->AppliedBuffs.Head = buff->NextBuffRef;
                }
                else
                {
                    statistic->AppliedBuffs.Head = EntityRefBuff.None;
                }
            }

            // Last one
            if (buff->NextBuffRef == EntityRefBuff.None)
            {
                if (buff->PrevBuffRef != EntityRefBuff.None)
                {
                    statistic->AppliedBuffs.Tail = buff->PrevBuffRef;
                }
                else
                {
                    statistic->AppliedBuffs.Tail = EntityRefBuff.None;
                }
            }

            // link other buffs
            if (buff->PrevBuffRef != EntityRefBuff.None)
            {
                var previousBuff = f.GetBuff(buff->PrevBuffRef);
                previousBuff->NextBuffRef = buff->NextBuffRef;
            }

            if (buff->NextBuffRef != EntityRefBuff.None)
            {
                var nextBuff = f.GetBuff(buff->NextBuffRef);
                nextBuff->PrevBuffRef = buff->PrevBuffRef;
            }

            // Count must follow every link and unlink, as ApplyNewBuff adds one.
            statistic->AppliedBuffs.Count -= 1;
        }

        /// <summary>
        /// Unlinks the buff, undoes its values and destroys it; its own links stay readable until
        /// the frame's cleanup.
        /// </summary>
        public unsafe void RemoveBuff(Frame f, Buff* buff, Quantum.Character* target)
        {
            // Unlinking comes first, so the signal and event see the target's list without this
            // buff.
            UnLinkBuffFromStatistic(f, buff, &target->Statistic);
            buff->BuffSpec.RemoveFromCharacter(f, buff);
            RefreshStatistic(&target->Statistic);
            f.Signals.OnBuffRemoved(buff, target);
            // Dereferencing passes a copy of the buff's fields, taken before DestroyBuff runs.
            f.Events.OnBuffRemoved(*buff, target->EntityRef);
            f.DestroyBuff(buff->EntityRef);
        }

        public unsafe void RemoveAllBuffs(Frame f, Quantum.Character* target)
        {
            // Each next link is saved before the removal, and the walk goes on from that saved
            // reference.
            var buffRef = target->Statistic.AppliedBuffs.Head;
            while (buffRef != EntityRefBuff.None)
            {
                var buff = f.GetBuff(buffRef);
                buffRef = buff->NextBuffRef;
                RemoveBuff(f, buff, target);
            }
            // The all-removed signal and event fire even when the list was already empty.
            f.Signals.OnAllBuffRemoved(target);
            f.Events.OnAllBuffRemoved(target->EntityRef);
        }

        /// <summary>
        /// A stackable buff with two or more stacks loses one stack, its values undone and applied
        /// again as in StackBuff; everything else, including a single stack, is removed outright.
        /// </summary>
        public unsafe void RemoveBuffCheckStack(Frame f, Buff* buff, Quantum.Character* target)
        {
            // Example: three stacks drop to two, while a single stack or a non-stackable buff goes
            // through RemoveBuff.
            if (buff->BuffSpec.StackType != StackType.Stackable || buff->StackAmount < 2)
                RemoveBuff(f, buff, target);
            else
            {
                buff->BuffSpec.RemoveFromCharacter(f, buff);
                buff->StackAmount--;
                buff->BuffSpec.ApplyToCharacter(f, buff);
                RefreshStatistic(&target->Statistic);
            }
        }

        /// <summary>
        /// Pass null to sourceBuff to apply to all, otherwise the sourceBuff itself is skipped
        /// </summary>
        public unsafe void RemoveBuffs(Frame f, InfluenceType type, Buff* sourceBuff, Quantum.Character* target)
        {
            var buffRef = target->Statistic.AppliedBuffs.Head;
            while (buffRef != EntityRefBuff.None)
            {
                var buff = f.GetBuff(buffRef);
                // The test compares pointers, so a null sourceBuff never equals an entry and every
                // buff of the given type is removed.
                if (buff->BuffSpec.InfluenceType == type && buff != sourceBuff)
                    RemoveBuff(f, buff, target);
                buffRef = buff->NextBuffRef;
            }
        }

        /// <summary>
        /// Pass null to sourceBuff to apply to all, otherwise the sourceBuff itself is skipped
        /// </summary>
        public unsafe void RemoveBuffsCheckStack(Frame f, InfluenceType type, Buff* sourceBuff, Quantum.Character* target)
        {
            var buffRef = target->Statistic.AppliedBuffs.Head;
            while (buffRef != EntityRefBuff.None)
            {
                var buff = f.GetBuff(buffRef);
                // Each matching entry loses one stack or is removed by RemoveBuffCheckStack, and
                // the next link is then read from the same buff pointer.
                if (buff->BuffSpec.InfluenceType == type && buff != sourceBuff)
                    RemoveBuffCheckStack(f, buff, target);
                buffRef = buff->NextBuffRef;
            }
        }

        /// <summary>
        /// Recomputes every stat and attribute as base plus the flat modifier, then scales the
        /// result by the percentage modifier in hundredths. Example: base 100, flat 20 and 50
        /// percent give 120 + 120 * 50 / 100 = 180.
        /// </summary>
        private unsafe void RefreshStatistic(Statistic* targetStatistic)
        {
            for (int i = 0; i < targetStatistic->BaseStatsSize; i++)
            {
                var stat = targetStatistic->BaseStats(i);
                if (stat->IsVital)
                {
                    // RefreshVital
                    FP prop = stat->CurrentValue / stat->FinalValue;

                    // Set new final based on BaseValue
                    stat->FinalValue = stat->BaseValue + stat->TotalFlatModifier;
                    // Apply percentage change
                    stat->FinalValue = stat->FinalValue + (stat->FinalValue) * stat->TotalPercentageModifier / FP._100;
                    // Vitals keep the ratio of current to final taken before the change. Current
                    // 50 of final 100 is a ratio of 0.5, so a new final of 180 gives a current
                    // value of 90.
                    stat->CurrentValue = stat->FinalValue * prop;
                }
                else
                {
                    // Set new final based on BaseValue
                    stat->FinalValue = stat->BaseValue + stat->TotalFlatModifier;
                    // Apply percentage change
                    stat->FinalValue = stat->FinalValue + (stat->FinalValue) * stat->TotalPercentageModifier / FP._100;
                }
            }

            // Attributes (does not has affect on current value)
            for (int i = 0; i < targetStatistic->BaseAttributesSize; i++)
            {
                var attribute = targetStatistic->BaseAttributes(i);
                attribute->FinalValue = attribute->BaseValue + attribute->TotalFlatModifier;
                attribute->FinalValue = attribute->FinalValue + (attribute->FinalValue) * attribute->TotalPercentageModifier / FP._100;
            }
        }

        /// <summary>
        /// Walks every buff in the frame rather than per character. Permanent buffs skip both
        /// ticking and their timer. Other buffs tick their effect-over-time objective, if they have
        /// one, and are removed once their ticks are done and TimeLeft is below zero.
        /// </summary>
        public override unsafe void Update(Frame frame)
        {
            var buffIterator = frame.GetAllBuffs();
            while (buffIterator.Next())
            {
                var appliedBuff = buffIterator.Current;

                // Permanent buffs never gets updates at all
                if (appliedBuff->BuffSpec.IsPermanent)
                    continue;

                // If is an periodical effect, do it!
                if (appliedBuff->AffectedBuffObjective.ObjectiveType == BuffObjectiveType.EffectOverTime)
                {
                    // Ticks are counted up to TotalTick, and at most one tick happens per update.
                    if (appliedBuff->AffectedBuffObjective.ObjectiveData.EffectOverTime.AppliedTicks < appliedBuff->AffectedBuffObjective.ObjectiveData.EffectOverTime.TotalTick)
                    {
                        // With ExecuteImmediate the first tick fires on the first update without
                        // waiting for the interval.
                        if (appliedBuff->AffectedBuffObjective.ObjectiveData.EffectOverTime.ExecuteImmediate && appliedBuff->AffectedBuffObjective.ObjectiveData.EffectOverTime.AppliedTicks == 0)
                        {
                            appliedBuff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.AppliedTicks += 1;
                            appliedBuff->BuffSpec.UpdateEffect(frame, appliedBuff);
                        }
                        else if (appliedBuff->AffectedBuffObjective.ObjectiveData.EffectOverTime.ElapsedTime > appliedBuff->AffectedBuffObjective.ObjectiveData.EffectOverTime.TimesBetweenTicks)
                        {
                            // Subtracting the interval instead of zeroing keeps the leftover time.
                            // With interval 1 and delta 0.4, elapsed goes 0, 0.4, 0.8, 1.2; on the
                            // fourth update 1.2 exceeds 1, the tick fires, and 0.2 carries over
                            // before this update's delta is added.
                            appliedBuff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.ElapsedTime -= appliedBuff->AffectedBuffObjective.ObjectiveData.EffectOverTime.TimesBetweenTicks;
                            appliedBuff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.AppliedTicks += 1;
                            appliedBuff->BuffSpec.UpdateEffect(frame, appliedBuff);
                        }

                        // Elapsed time grows on every update while ticks remain, including the
                        // update on which a tick fires.
                        appliedBuff->Fields.AffectedBuffObjective.ObjectiveData.EffectOverTime.ElapsedTime += frame.DeltaTime;
                    }
                    else
                    {
                        // Once all ticks are done, the buff waits for its timer like any other
                        // buff.
                        if (appliedBuff->TimeLeft < 0)
                            RemoveBuff(frame, appliedBuff, frame.GetCharacter(appliedBuff->Target));
                    }
                }
                else
                {
                    // The test is strict and the decrement comes after it, so a buff is removed on
                    // the first update that finds TimeLeft already below zero.
                    if (appliedBuff->TimeLeft < 0)
                        RemoveBuff(frame, appliedBuff, frame.GetCharacter(appliedBuff->Target));
                }

                appliedBuff->TimeLeft -= frame.DeltaTime;
            }
        }

        /// <summary>
        /// Applies damage or healing to one vital stat of the target and updates the damage, heal
        /// and kill tallies. The result is clamped between zero and the stat's final value.
        /// </summary>
        public unsafe void ControlVital(Frame f, Quantum.Character* source, Quantum.Character* target, StatName vitalName, VitalControlType controlType, FP valueToApply, bool isCritical, bool displayLocalOnly)
        {
            if (target->IsDead)
                return;

            // Immunity blocks healing here as well as damage.
            if (target->Statistic.IsImmuned)
            {
                f.Events.OnImmuned(target->EntityRef);
                return;
            }

            var vital = target->Statistic.BaseStats((int)vitalName);
            // Only stats marked vital have a current value to change; any other stat raises a
            // failure event and changes nothing.
            if (!vital->IsVital)
            {
                f.Events.OnFailedToUseAbility(AbilityFailedReason.UsingWrongVitalName, default, default);
                return;
            }

            vital->CurrentValue += controlType == VitalControlType.Damage ? -valueToApply : +valueToApply;

            // Damage
            if (controlType == VitalControlType.Damage)
            {
                // Self-damage leaves the last hitter and the damage dealt unchanged, but it still
                // counts as damage received.
                if (source != target)
                {
                    target->Statistic.LastHitCharacter = source->EntityRef;
                    target->LastHitTarget = source->EntityRef;
                    source->TotalDamageDealt += valueToApply;
                }

                target->TotalDamageReveiced += valueToApply;
            }
            else
            {
                // Healing is credited to the source, including a character healing itself.
                source->TotalHeals += valueToApply;
            }

            // Reaching zero or below clamps the vital to zero and marks the target dead. A target
            // already dead was turned away at the start, so this call raises death at most once.
            if (vital->CurrentValue <= 0)
            {
                vital->CurrentValue = 0;
                target->IsDead = true;

                // Suicide
                if (target->Statistic.LastHitCharacter == EntityRefCharacter.None)
                {
                    // With no recorded last hitter, the death counts against the target's own
                    // kills.
                    target->Kills -= 1;
                }
                else
                {
                    // The killer is whoever last damaged the target, which need not be this call's
                    // source; a target hit by another character and then killed by self-damage
                    // credits that other character.
                    var killer = f.GetCharacter(target->Statistic.LastHitCharacter);
                    killer->Kills += 1;
                }

                f.Signals.OnCharacterDeath(target);
                f.Events.OnCharacterDeath(target->EntityRef, target->Statistic.LastHitCharacter);
            }
            else if (vital->CurrentValue > vital->FinalValue)
            {
                // Healing past the final value is capped at the final value.
                vital->CurrentValue = vital->FinalValue;
            }

            // The flag passed after isCritical reports whether this call left the vital at zero.
            f.Events.OnVitalControl(source->EntityRef, target->EntityRef, vitalName, controlType, isCritical, vital->CurrentValue <= 0, valueToApply, displayLocalOnly);
        }

        #region Display

        /// <summary>
        /// Logs a target's applied buffs from Head to Tail, with a separator between entries but
        /// not after the last. Each entry adds the details for its spec type. Any spec that is
        /// neither stat-modify nor crowd-control goes to the effect-over-time printer, which casts
        /// to that spec type.
        /// </summary>
        public static unsafe void DisplayBuffInfo(Frame f, PlayerRef player, Statistic statistic, bool isRemoval = false)
        {
            StringBuilder sb = new StringBuilder();

            // Display stat infos
            sb.Append($"[{player}'s Applied Buffs] at Frame: {f.Number}").AppendLine();
            sb.Append($"[Count] {statistic.AppliedBuffs.Count}").AppendLine();
            sb.Append($"-------------- [Head] ------------------").AppendLine();
            EntityRefBuff buffRef = statistic.AppliedBuffs.Head;
            while (buffRef != EntityRefBuff.None)
            {
                var buff = f.GetBuff(buffRef);
                sb.Append($"[Buff] " + buff->BuffSpec.Guid).AppendLine();
                sb.Append($"[InfluenceType] {buff->BuffSpec.InfluenceType}").AppendLine();
                sb.Append($"[StackAmount] {buff->StackAmount}").AppendLine();
                sb.Append($"[IsPermanent] " + buff->BuffSpec.IsPermanent).AppendLine();
                sb.Append($"[TimeLeft] {buff->TimeLeft}").AppendLine();

                if (buff->BuffSpec is StatModifyBuffSpec)
                {
                    DisplayStatsModifyBuffInfo(sb, buff);
                }
                else if (buff->BuffSpec is CrowdControlBuffSpec)
                {
                    DisplayCrowdControlBuffInfo(sb, buff);
                }
                else
                {
                    DisplayVitalControlEffectOverTimeBuffInfo(sb, buff);
                }

                buffRef = buff->NextBuffRef;
                if (buffRef != EntityRefBuff.None)
                    sb.Append($"------------------------------").AppendLine();
            }
            sb.Append($"[Tail] ------------------").AppendLine();

            Log.Info(sb.ToString());
        }

        /// <summary>
        /// Logs one buff, wording its header as removed from or applied to the player according to
        /// isRemoval.
        /// </summary>
        public static unsafe void DisplayBuffInfo(Frame f, PlayerRef player, Buff* buff, bool isRemoval = false)
        {
            StringBuilder sb = new StringBuilder();

            // Display stat infos
            sb.Append($"[Buff {buff->BuffSpec.Guid}{(isRemoval ? " removed from " : " applied to " )}{player} at Frame: {f.Number}").AppendLine();
            sb.Append($"[InfluenceType] {buff->BuffSpec.InfluenceType}").AppendLine();
            sb.Append($"[StackAmount] {buff->StackAmount}").AppendLine();
            sb.Append($"[IsPermanent] " + buff->BuffSpec.IsPermanent).AppendLine();
            sb.Append($"[TimeLeft] {buff->TimeLeft}").AppendLine();

            if (buff->BuffSpec is StatModifyBuffSpec)
            {
                DisplayStatsModifyBuffInfo(sb, buff);
            }
            else if (buff->BuffSpec is CrowdControlBuffSpec)
            {
                DisplayCrowdControlBuffInfo(sb, buff);
            }
            else
            {
                DisplayVitalControlEffectOverTimeBuffInfo(sb, buff);
            }

            Log.Info(sb.ToString());
        }

        /// <summary>
        /// Lists the spec's flat and percentage modifiers for stats and attributes, skipping zero
        /// entries. It appends to the builder it is given and returns that same builder.
        /// </summary>
        private static unsafe StringBuilder DisplayStatsModifyBuffInfo(StringBuilder sb, Quantum.Buff* buff)
        {
            sb.Append($"[Flat Modifier]").AppendLine();
            List<StatData> flatStatModifiers = ((StatModifyBuffSpec)buff->BuffSpec).StatFlatModifiers;
            for (int j = 0; j < flatStatModifiers.Count; j++)
            {
                if (flatStatModifiers[j].BaseValue == 0)
                    continue;

                sb.Append($"    [StatModifier Name] {flatStatModifiers[j].StatName}").AppendLine();
                sb.Append($"    [StatModifier Value] {flatStatModifiers[j].BaseValue}").AppendLine();
            }

            List<AttributeData> flatAttributesModifiers = ((StatModifyBuffSpec)buff->BuffSpec).AttributeFlatModifiers;
            for (int j = 0; j < flatAttributesModifiers.Count; j++)
            {
                if (flatAttributesModifiers[j].BaseValue == 0)
                    continue;

                sb.Append($"    [AttributModifier Name] {flatAttributesModifiers[j].AttributeName}").AppendLine();
                sb.Append($"    [AttributModifier Value] {flatAttributesModifiers[j].BaseValue}").AppendLine();
            }

            sb.Append($"[Percentage Modifier]").AppendLine();

            List<StatData> percentageStatModifiers = ((StatModifyBuffSpec)buff->BuffSpec).StatPercentageModifiers;
            for (int j = 0; j < percentageStatModifiers.Count; j++)
            {
                if (percentageStatModifiers[j].BaseValue == 0)
                    continue;

                sb.Append($"    [StatModifier Name] {percentageStatModifiers[j].StatName}").AppendLine();
                sb.Append($"    [StatModifier Value] {percentageStatModifiers[j].BaseValue}").AppendLine();
            }

            List<AttributeData> percentageAttributesModifiers = ((StatModifyBuffSpec)buff->BuffSpec).AttributePercentageModifiers;
            for (int j = 0; j < percentageAttributesModifiers.Count; j++)
            {
                if (percentageAttributesModifiers[j].BaseValue == 0)
                    continue;

                sb.Append($"    [AttributModifier Name] {percentageAttributesModifiers[j].AttributeName}").AppendLine();
                sb.Append($"    [AttributModifier Value] {percentageAttributesModifiers[j].BaseValue}").AppendLine();
            }

            return sb;
        }

        /// <summary>
        /// Crowd-control buffs show only the spec's duration.
        /// </summary>
        private static unsafe StringBuilder DisplayCrowdControlBuffInfo(StringBuilder sb, Quantum.Buff* buff)
        {
            sb.Append($"[Duration] {buff->BuffSpec.Duration}").AppendLine();
            return sb;
        }

        /// <summary>
        /// Shows the target vital and control type from the spec, and the live tick progress from
        /// the buff's objective.
        /// </summary>
        private static unsafe StringBuilder DisplayVitalControlEffectOverTimeBuffInfo(StringBuilder sb, Quantum.Buff* buff)
        {
            var spec = (VitalControlEffectOverTimeBuffSpec)buff->BuffSpec;
            sb.Append($"[TargetStat] {spec.TargetVital}").AppendLine();
            sb.Append($"[ControlType] {spec.ControlType}").AppendLine();
            sb.Append($"[TotalTick] {buff->AffectedBuffObjective.ObjectiveData.EffectOverTime.TotalTick}").AppendLine();
            sb.Append($"[AmountPerTick] {buff->AffectedBuffObjective.ObjectiveData.EffectOverTime.AmountPerTick}").AppendLine();
            sb.Append($"[AppliedTicks] {buff->AffectedBuffObjective.ObjectiveData.EffectOverTime.AppliedTicks}").AppendLine();
            sb.Append($"[ElapsedTime] {buff->AffectedBuffObjective.ObjectiveData.EffectOverTime.ElapsedTime}").AppendLine();
            sb.Append($"[TimesBetweenTicks] {buff->AffectedBuffObjective.ObjectiveData.EffectOverTime.TimesBetweenTicks}").AppendLine();
            return sb;
        }

        /// <summary>
        /// Logs each stat slot and then each attribute slot. Each index is printed as its StatName
        /// or AttributeName value, and vital stats are marked.
        /// </summary>
        public static unsafe void DisplayStatistic(Frame f, PlayerRef player, Statistic statistic)
        {
            StringBuilder sb = new StringBuilder();

            // Display stat infos
            sb.Append($"[Statistic of {player} at Frame: {f.Number}]").AppendLine();
            sb.Append($"    [Stats]").AppendLine();
            for (int i = 0; i < statistic.BaseStatsSize; i++)
            {
                var stat = statistic.BaseStats(i);
                sb.Append($"        [StatsName] {(StatName)i}{(stat->IsVital ? "(Vital)" : "")}").AppendLine();
                sb.Append($"        [Base] {stat->BaseValue}").AppendLine();
                sb.Append($"        [Current] {stat->CurrentValue}").AppendLine();
                sb.Append($"        [Final] {stat->FinalValue}").AppendLine();
                sb.Append($"        [FlatModifier] {stat->TotalFlatModifier}").AppendLine();
                sb.Append($"        [PercentageModifier] {stat->TotalPercentageModifier}").AppendLine();
                sb.Append($"---------------------------------------").AppendLine();
            }

            sb.Append($"    [Attributes]").AppendLine();
            for (int i = 0; i < statistic.BaseAttributesSize; i++)
            {
                var att = statistic.BaseAttributes(i);
                sb.Append($"        [AttributeName] {(AttributeName)i}").AppendLine();
                sb.Append($"        [Base] {att->BaseValue}").AppendLine();
                sb.Append($"        [Final] {att->FinalValue}").AppendLine();
                sb.Append($"        [FlatModifier] {att->TotalFlatModifier}").AppendLine();
                sb.Append($"        [PercentageModifier] {att->TotalPercentageModifier}").AppendLine();
                sb.Append($"---------------------------------------").AppendLine();
            }

            Log.Info(sb.ToString());
        }
        #endregion
    }
}
