using Photon.Deterministic;

namespace Quantum
{
    /// <summary>
    /// Waits out each area's delay, then applies its effects TotalTick times over its LifeTime to
    /// the living characters inside it that its ability may target, and destroys it afterwards.
    /// </summary>
    public class AreaOfEffectAbilitySystem : SystemBase
    {
        public override unsafe void Update(Frame f)
        {
            if ((f.Global->State != GameState.Gaming) && (f.Global->State != GameState.Connecting))
                return;

            var iterator = f.GetAllAreaOfEffects();
            while (iterator.Next())
            {
                var areaOfEffect = iterator.Current;
                if (areaOfEffect->DelayTimeLeft > 0)
                {
                    areaOfEffect->DelayTimeLeft -= f.DeltaTime;
                    continue;
                }

                // Tick n (from 0) is due at n * TimesBetweenTicks with ExecuteImmediate, one
                // interval later without it, so the last tick falls on the end of LifeTime.
                var frameData = &areaOfEffect->Fields.FrameData;
                var firstTick = ((AreaOfEffectFormSpec)areaOfEffect->AbilityFormSpec).ExecuteImmediate ? FP._0 : frameData->TimesBetweenTicks;
                if (frameData->AppliedTicks < frameData->TotalTick && frameData->ElapsedTime >= firstTick + frameData->TimesBetweenTicks * frameData->AppliedTicks)
                {
                    frameData->AppliedTicks += 1;
                    ApplyEffects(f, areaOfEffect);
                }

                // Checked after the tick, so a tick due on the last update still lands.
                if (areaOfEffect->LifeTime <= 0)
                {
                    f.DestroyAreaOfEffect(areaOfEffect->EntityRef);
                    continue;
                }
                frameData->ElapsedTime += f.DeltaTime;
                areaOfEffect->LifeTime -= f.DeltaTime;
            }
        }

        private unsafe void ApplyEffects(Frame f, AreaOfEffect* areaOfEffect)
        {
            var source = f.GetCharacter(areaOfEffect->Source);
            var effects = areaOfEffect->AbilityFormSpec.AbilityEffects;
            var iterator = f.GetAllCharacters();
            while (iterator.Next())
            {
                var character = iterator.Current;
                if (character->IsDead || !TargetMatches(areaOfEffect->AbilitySpec.Target, source, character)
                    || FPVector2.Distance(character->Transform2D.Position, areaOfEffect->Transform2D.Position) > areaOfEffect->Radius)
                    continue;

                for (int i = 0; i < effects.Count; i++)
                {
                    ((AbilityEffectSpec)effects[i]).ApplyToTarget(f, areaOfEffect->Transform2D.Position, source, character);
                }
            }
        }

        /// <summary>
        /// The same rules as DirectFormSpec and ProjectileAbilitySystem; Team includes the source.
        /// </summary>
        private unsafe bool TargetMatches(AbilityTarget target, Character* source, Character* character)
        {
            return ((target == AbilityTarget.Self || target == AbilityTarget.SelfOrEnemy) && source == character)
                || (target == AbilityTarget.Team && source->Statistic.Team == character->Statistic.Team)
                || ((target == AbilityTarget.Opponent || target == AbilityTarget.SelfOrEnemy) && source->Statistic.Team != character->Statistic.Team)
                || target == AbilityTarget.All;
        }
    }
}
