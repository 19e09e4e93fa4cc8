/*
 * Decides whether a character may use one of its ability sockets, and drives the ability from use
 * to execution. UseAbility is reached through the UseAbility signal or through human input. It
 * either raises a failure event, or spends the resource, starts the cooldowns and then begins a
 * cast or executes at once. Each Update first ticks every character's timers, which may finish a
 * cast and execute it, and only then reads human input. A casting index of -1 means no cast is
 * running.
 */
using Photon.Deterministic;

namespace Quantum
{
    /// <summary>
    /// Uses abilities from the UseAbility signal and from human players' input, and runs their
    /// cooldowns, casting and post-casting delay.
    /// </summary>
    public class AbilitySystem : SystemBase, ISignalUseAbility
    {
        /// <summary>
        /// The checks run in a fixed order and the first one that fails is reported. A dead
        /// character whose ability is also on cooldown therefore reports Dead. CheckCondition is
        /// asked only when every built-in check has passed.
        /// </summary>
        public unsafe void UseAbility(Frame f, int abilityIndex, Character* source, Character* target, FPVector2 targetPosition)
        {
            if ((f.Global->State != GameState.Gaming) && (f.Global->State != GameState.Connecting))
                return;

            var socket = source->Abilities.AbilitySockets[abilityIndex];
            var spec = socket->AbilitySpec;
            var failedReason = AbilityFailedReason.None;
            if (source->IsDead)
                failedReason = AbilityFailedReason.Dead;
            else if (source->Statistic.StunDebuffs > 0 || !source->Statistic.IsControlable)
                failedReason = AbilityFailedReason.CrowdControlled;
            else if (source->Abilities.CastingAbilityIndex >= 0)
                failedReason = AbilityFailedReason.Casting;
            else if (source->Abilities.PostCastingDelayTimeLeft > 0)
                failedReason = AbilityFailedReason.PostCastingDelay;
            else if (socket->CooldownTimeLeft > 0)
                failedReason = AbilityFailedReason.Cooldown;
            else if (socket->GlobalCooldownTimeLeft > 0)
                failedReason = AbilityFailedReason.GlobalCooldown;
            else if (!spec.HasEnoughResource(&source->Statistic))
                failedReason = AbilityFailedReason.NotEnoughResource;
            else
                spec.CheckCondition(f, source, target, out failedReason);

            if (failedReason != AbilityFailedReason.None)
            {
                // The reported time is the larger of the two timers, whatever the reason. For
                // example, a cooldown of 1.5 with a global cooldown of 0.5 reports 1.5. Nothing is
                // spent when the use fails.
                f.Events.OnFailedToUseAbility(failedReason, FP.Max(socket->CooldownTimeLeft, socket->GlobalCooldownTimeLeft), spec);
                return;
            }

            socket->CurrentTarget = target == null ? EntityRefCharacter.None : target->EntityRef;
            socket->CurrentTargetPosition = targetPosition;
            // Turns the caster toward the target position, as a signed angle measured from the up
            // vector.
            source->Transform2D.Rotation = FPVector2.RadiansSigned(FPVector2.Up, targetPosition - source->Transform2D.Position);

            // The resource spent is the stat named by the character's MainResourceName, and the
            // amount comes from the spec and the caster's stats.
            var resource = source->Statistic.BaseStats((int)source->Statistic.CharacterStatistic.MainResourceName);
            resource->CurrentValue -= spec.ResourceToConsume(&source->Statistic);

            // Cooldown and resource are spent at use, before any cast time, so the cooldown keeps
            // running during the cast.
            socket->CooldownTimeLeft = spec.Cooldown;
            // The other sockets of the same group wait out the global cooldown, unless this
            // ability or that socket ignores it.
            if (!socket->IgnoreGlobalCooldown)
            {
                for (int i = 0; i < source->Abilities.AbilitySocketsSize; i++)
                {
                    var other = source->Abilities.AbilitySockets[i];
                    // The index check leaves this socket's own global cooldown untouched. The
                    // value set is the character's GlobalCooldown, not a value from the spec.
                    if (i != abilityIndex && other->GlobalCooldownGroup == socket->GlobalCooldownGroup && !other->IgnoreGlobalCooldown)
                        other->GlobalCooldownTimeLeft = source->Abilities.GlobalCooldown;
                }
            }

            // With a cast time, the ability waits for UpdateTimers to count it down. With zero or
            // less, it executes within this call.
            if (spec.CastingTime > 0)
            {
                source->Abilities.CastingAbilityIndex = abilityIndex;
                source->Abilities.CastingTimeLeft = spec.CastingTime;
                f.Events.OnAbilityCastingStart(source->EntityRef);
            }
            else
            {
                Execute(f, source, socket);
            }
        }

        /// <summary>
        /// Connecting counts as well as Gaming, so timers and abilities already run before the
        /// match state becomes Gaming.
        /// </summary>
        public override unsafe void Update(Frame f)
        {
            if ((f.Global->State != GameState.Gaming) && (f.Global->State != GameState.Connecting))
                return;

            var iterator = f.GetAllCharacters();
            while (iterator.Next())
            {
                var character = iterator.Current;
                // Timers tick before input is read, so a cooldown set by input this frame is not
                // reduced until the next Update.
                UpdateTimers(f, character);

                // Timers above still run for computer fighters; only the input step is skipped.
                if (character->IsAI)
                    continue;

                // Human players use abilities by input; Target is None when nothing is aimed at.
                var input = f.GetPlayerInput((int)character->Player);
                var target = f.GetCharacter(input->Target);
                // Buttons are tried in order 1 to 4. When two are pressed in one frame, the later
                // one can fail because the first is casting, is in its post-casting delay, or has
                // set a shared global cooldown.
                if (input->Ability1.WasPressed)
                    UseAbility(f, 0, character, target, input->AbilityTargetPosition);
                if (input->Ability2.WasPressed)
                    UseAbility(f, 1, character, target, input->AbilityTargetPosition);
                if (input->Ability3.WasPressed)
                    UseAbility(f, 2, character, target, input->AbilityTargetPosition);
                if (input->Ability4.WasPressed)
                    UseAbility(f, 3, character, target, input->AbilityTargetPosition);
            }
        }

        private unsafe void UpdateTimers(Frame f, Character* character)
        {
            for (int i = 0; i < character->Abilities.AbilitySocketsSize; i++)
            {
                var socket = character->Abilities.AbilitySockets[i];
                // Timers stop at zero: 0.01 left with a DeltaTime of 0.016 becomes 0, not
                // negative.
                socket->CooldownTimeLeft = FP.Max(socket->CooldownTimeLeft - f.DeltaTime, FP._0);
                socket->GlobalCooldownTimeLeft = FP.Max(socket->GlobalCooldownTimeLeft - f.DeltaTime, FP._0);
            }
            character->Abilities.PostCastingDelayTimeLeft = FP.Max(character->Abilities.PostCastingDelayTimeLeft - f.DeltaTime, FP._0);

            if (character->Abilities.CastingAbilityIndex < 0)
                return;

            // Crowd control or death breaks the cast; the resource and cooldown stay spent.
            if (character->IsDead || character->Statistic.StunDebuffs > 0 || !character->Statistic.IsControlable)
            {
                character->Abilities.CastingAbilityIndex = -1;
                character->Abilities.CastingTimeLeft = 0;
                f.Events.OnAbilityCastCancel(character->EntityRef);
                return;
            }

            character->Abilities.CastingTimeLeft -= f.DeltaTime;
            // For a cast started from input, a cast time of 1 with a DeltaTime of 0.25 finishes on
            // the fourth Update after the one that started it.
            if (character->Abilities.CastingTimeLeft <= 0)
            {
                var socket = character->Abilities.AbilitySockets[character->Abilities.CastingAbilityIndex];
                // The cast state is cleared before OnAbilityCastingDone and Execute, so the
                // character no longer counts as casting while the ability's effects run.
                character->Abilities.CastingAbilityIndex = -1;
                character->Abilities.CastingTimeLeft = 0;
                f.Events.OnAbilityCastingDone(character->EntityRef);
                Execute(f, character, socket);
            }
        }

        private unsafe void Execute(Frame f, Character* character, AbilitySocket* socket)
        {
            socket->AbilitySpec.Execute(f, socket);
            // The delay starts only after Execute returns. While it is above zero, UseAbility
            // refuses with PostCastingDelay.
            character->Abilities.PostCastingDelayTimeLeft = socket->AbilitySpec.PostCastingDelay;
        }
    }
}
