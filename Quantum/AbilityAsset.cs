/*
 * Data assets that describe abilities. An AbilitySpec holds cost, range, target kind and a link to
 * a form spec, and forwards both CheckCondition and Execute to that form. The form decides whether
 * a cast is allowed and how it is delivered. DirectFormSpec runs its effect specs at once on the
 * socket's current target. ProjectileFormSpec and AreaOfEffectFormSpec instead spawn an entity
 * that carries the AbilitySpec, and they do not run AbilityEffects here. Effects act on one
 * character, either by raising the ControlVital or ApplyBuff signal or by moving the target
 * directly.
 */
using Photon.Deterministic;
using Quantum.Core;

namespace Quantum
{
	[System.Serializable]
	public abstract class AbilityEffectSpec : AssetObject
	{
		/// <summary>
		/// affectPosition is the point the effect is anchored to; DirectFormSpec passes the target
		/// character's position.
		/// </summary>
		public abstract unsafe void ApplyToTarget(Frame f, FPVector2 affectPosition, Character* sourceCharacter, Character* targetCharacter);
	}

	[System.Serializable]
	public partial class VitalControlAbilityEffect : AbilityEffectSpec
	{
		public StatName TargetVital;
		public VitalControlType ControlType;
		public FP StaticAmount;
		public System.Collections.Generic.List<StatBasedCalculation> ValueCalculation;

		protected unsafe FP ValueToApply(Frame f, Statistic* baseStatistic, out bool isCritical)
		{
			// Critical chance is a percentage read from the source's final stat and capped at 100.
			FP criticalChance = baseStatistic->BaseStats((int)StatName.eCriticalChance)->FinalValue;
			if (criticalChance > 100)
				criticalChance = 100;

			// The roll is drawn on every call, even when the chance is zero, so each application
			// advances the frame RNG state. With a chance of 25, a roll below 25 is critical.
			int randomInt = f.RNG->Next(0, 100);
			isCritical = randomInt < criticalChance;

			/*
             * Calculate the base result
             */
			FP value = StaticAmount;
			// The base value is StaticAmount plus each calculation applied to the same statistic;
			// an empty list leaves just StaticAmount.
			for (int i = 0, cnt = ValueCalculation.Count; i < cnt; ++i)
			{
				value += ValueCalculation[i].CalculateValue(baseStatistic);
			}

			if (isCritical)
			{
				FP multiply = baseStatistic->BaseStats((int)StatName.eCriticalMultiply)->FinalValue; // 치명타 배율
				// The multiplier is a percentage bonus: with 50, a value of 40 becomes 40 × 1.5 =
				// 60.
				value *= (1 + multiply / 100);
			}

			return value;
		}

		/// <summary>
		/// The value is computed from the source's statistic; the target's vital takes it through the ControlVital signal.
		/// </summary>
		public override unsafe void ApplyToTarget(Frame f, FPVector2 affectPosition, Character* sourceCharacter, Character* targetCharacter)
		{
			// The amount and the critical roll come from the source's statistic; the target only
			// receives the result.
			FP value = ValueToApply(f, &sourceCharacter->Statistic, out bool isCritical);
			f.Signals.ControlVital(sourceCharacter, targetCharacter, TargetVital, ControlType, value, isCritical, false);
		}
	}

	[System.Serializable]
	public class PositionControlAbilityEffect : AbilityEffectSpec
	{
		public FP distance;

		/// <summary>
		/// Pushes the target by distance along the source's facing (Up rotated by the source's
		/// rotation). If a solid static collider overlaps a 0.5-radius circle at the destination,
		/// the target stops 0.5 short of where the path from its current position hits that
		/// collider.
		/// </summary>
		public override unsafe void ApplyToTarget(Frame f, FPVector2 affectPosition, Character* sourceCharacter, Character* targetCharacter)
		{
			FPVector2 vec = FPVector2.Rotate(FPVector2.Up, sourceCharacter->Transform2D.Rotation);
			FPVector2 target = targetCharacter->Transform2D.Position + vec * distance;

			// ExcludeDynamics limits the check to static colliders, so other characters never
			// block the move.
			using (DynamicHits hit = f.Scene.OverlapCircle(target, FP._0_50, options: Core.DynamicScene.OverlapOptions.ExcludeDynamics))
			{
				for (int i = 0, cnt = hit.Count; i < cnt; ++i)
				{
					if (!hit[i].StaticData.IsTrigger)
					{
						// The linecast uses the current value of target, so once one collider has
						// shortened the move, later overlap entries cast toward the already
						// shortened point.
						using (var fieldHit = f.Scene.Linecast(targetCharacter->Transform2D.Position, target, options: Core.DynamicScene.LinecastOptions.ExludeDynamics))
						{
							for (int j = 0, jcnt = fieldHit.Count; j < jcnt; ++j)
							{
								// The move is only cut short by a collider that both overlaps the
								// destination and is crossed by the path.
								if (hit[i].Entity == fieldHit[j].Entity)
								{
									target = fieldHit[j].Point - vec * FP._0_50;
									break;
								}
							}
						}
					}
				}
			}

			targetCharacter->Transform2D.Position = target;
		}
	}

	[System.Serializable]
	public class BuffApplicationAbilityEffect : AbilityEffectSpec
	{
		public System.Collections.Generic.List<BuffSpecLink> Buffs;

		public override unsafe void ApplyToTarget(Frame f, FPVector2 affectPosition, Character* sourceCharacter, Character* targetCharacter)
		{
			// Each buff link raises one ApplyBuff signal, in list order; an empty list does
			// nothing.
			for (int i = 0, cnt = Buffs.Count; i < cnt; ++i)
			{
				f.Signals.ApplyBuff(Buffs[i], affectPosition, sourceCharacter, targetCharacter);
			}
		}
	}

	[System.Serializable]
	public abstract class AbilityFormSpec : AssetObject
	{
		public System.Collections.Generic.List<AbilityEffectSpecLink> AbilityEffects;

		/// <summary>
		/// The AbilitySpec is passed so forms can check its target kind and range.
		/// </summary>
		public abstract unsafe bool CheckCondition(Frame f, AbilitySpec abilitySpec, Character* sourceCharacter, Character* targetCharacter, out AbilityFailedReason failedReason);
        public abstract unsafe void Execute(Frame f, AbilitySocket* executedAbility);
	}

	[System.Serializable]
	public class ProjectileFormSpec : AbilityFormSpec
	{
		public string PrefabName;
		public FP Speed;
		public FP LifeTime;
		public DynamicShapeConfig Shape;
		public short PenetratableCount;
		public short MaxReflection = 2;
		public FP DuplicateEffectDelay;

		/// <summary>
		/// Projectiles make no target or range check, so the cast always passes.
		/// </summary>
		public override unsafe bool CheckCondition(Frame f, AbilitySpec abilitySpec, Character* sourceCharacter, Character* targetCharacter, out AbilityFailedReason failedReason)
		{
			failedReason = AbilityFailedReason.None;
			return true;
		}

		public override unsafe void Execute(Frame f, AbilitySocket* executedAbility)
		{
			// The projectile spawns at the owner's position and facing. Rotation 0 with Speed 10
			// gives velocity (0, 10). The body is marked as a trigger.
			var projectile = f.CreateProjectile();
			projectile->AbilitySpec = executedAbility->AbilitySpec;
			projectile->DynamicBody.InitDynamic(Shape);
			projectile->DynamicBody.IsTrigger = true;

			projectile->Prefab.Current = PrefabName;

			var source = f.GetCharacter(executedAbility->Owner);

			projectile->Transform2D.Position = source->Transform2D.Position;
			projectile->Transform2D.Rotation = source->Transform2D.Rotation;

			// SpawnPosition is kept apart from Transform2D, which changes as the projectile moves.
			projectile->SpawnPosition = source->Transform2D.Position;

			FPVector2 vector = FPVector2.Rotate(FPVector2.Up, source->Transform2D.Rotation);
			projectile->DynamicBody.Velocity = vector * Speed;

			projectile->Source = source->EntityRef;

			projectile->LifeTime= LifeTime;
			projectile->PenetratableCount = PenetratableCount;
			projectile->DuplicateEffectDelay = DuplicateEffectDelay;
			// ReflectedCount starts at MaxReflection rather than at zero.
			projectile->ReflectedCount = MaxReflection;
			return;
		}
	}

    [System.Serializable]
    public class DirectFormSpec : AbilityFormSpec
	{
		public bool alwaysSelfTarget = false;
		public bool selfTargetOnNoTarget = false;

        /// <summary>
        /// alwaysSelfTarget overrides any given target. Otherwise a null target becomes the source
        /// when selfTargetOnNoTarget is set, and fails with TargetReqired when it is not. These
        /// reassignments are local; Execute repeats the same substitution on the socket.
        /// </summary>
        public override unsafe bool CheckCondition(Frame f, AbilitySpec abilitySpec, Character* sourceCharacter, Character* targetCharacter, out AbilityFailedReason failedReason)
		{
			
			if (alwaysSelfTarget)
				targetCharacter = sourceCharacter;

            if (targetCharacter == null)
			{
				if (selfTargetOnNoTarget)
				{
					targetCharacter = sourceCharacter;

					return CheckTargetables(abilitySpec, sourceCharacter, targetCharacter, out failedReason);
				}

				failedReason = AbilityFailedReason.TargetReqired;
				return false;
			}

			return CheckTargetables(abilitySpec, sourceCharacter, targetCharacter, out failedReason);

        }

		/// <summary>
		/// Self and Team accept the source itself. Team and Ally accept any character on the
		/// source's team, which includes the source. Opponent needs a different team, and All
		/// accepts anyone. A matching target then needs distance ≤ Range: with Range 5, a distance
		/// of 5 passes and 5.01 fails with OutOfRange.
		/// </summary>
		private unsafe bool CheckTargetables(AbilitySpec abilitySpec, Character* sourceCharacter, Character* targetCharacter, out AbilityFailedReason failedReason)
		{
			if ((abilitySpec.Target == AbilityTarget.Team || abilitySpec.Target == AbilityTarget.Self) && sourceCharacter == targetCharacter ||
				(abilitySpec.Target == AbilityTarget.Team || abilitySpec.Target == AbilityTarget.Ally) && sourceCharacter->Statistic.Team == targetCharacter->Statistic.Team ||
				(abilitySpec.Target == AbilityTarget.Opponent && sourceCharacter->Statistic.Team != targetCharacter->Statistic.Team) ||
				(abilitySpec.Target == AbilityTarget.All))
			{
				if (  FPVector2.Distance(targetCharacter->Transform2D.Position, sourceCharacter->Transform2D.Position) > abilitySpec.Range)
				{
					failedReason = AbilityFailedReason.OutOfRange;
					return false;

                }

				failedReason = AbilityFailedReason.None;
				return true;
			}
			else
			{
				failedReason = AbilityFailedReason.TargetNotMatch;
				return false;
			}
		}

        public override unsafe void Execute(Frame f, AbilitySocket* executedAbility)
		{
			// && binds tighter than ||, so the owner becomes the target when alwaysSelfTarget is
			// set, or when selfTargetOnNoTarget is set and no valid target exists. The change is
			// written to the socket and persists there.
			if (alwaysSelfTarget
				|| selfTargetOnNoTarget && executedAbility->CurrentTarget.IsValid == false)
				executedAbility->CurrentTarget = executedAbility->Owner;

            for (int i = 0, cnt = AbilityEffects.Count; i < cnt; ++i)
			{
				// Each effect receives the target's current position as its anchor and the owner
				// as its source.
				var target = f.GetCharacter(executedAbility->CurrentTarget);
				((AbilityEffectSpec)AbilityEffects[i]).ApplyToTarget(f, target->Transform2D.Position, f.GetCharacter(executedAbility->Owner), target);
			}
		}
	}

	[System.Serializable]
	public class AreaOfEffectFormSpec : AbilityFormSpec
	{
		public string PrefabName;
		public FP Radius;
		public FP LifeTime;
		public FP Delay;
		public bool ExecuteImmediate;
		public FP Tick;

		public override unsafe bool CheckCondition(Frame f, AbilitySpec abilitySpec, Character* sourceCharacter, Character* targetCharacter, out AbilityFailedReason failedReason)
		{
			failedReason = AbilityFailedReason.None;
			return true;
		}

		/// <summary>
		/// The area is placed at the socket's target position rather than on a character. It stores
		/// this form spec so the area entity can reach its effects later.
		/// </summary>
		public override unsafe void Execute(Frame f, AbilitySocket* executedAbility)
		{
			var areaOfEffect = f.CreateAreaOfEffect();
			areaOfEffect->AbilitySpec = executedAbility->AbilitySpec;
			areaOfEffect->AbilityFormSpec = this;

			areaOfEffect->Prefab.Current = PrefabName;

			areaOfEffect->Source = executedAbility->Owner;

            areaOfEffect->Transform2D.Position = executedAbility->CurrentTargetPosition;

            areaOfEffect->LifeTime = LifeTime;
			areaOfEffect->DelayTimeLeft = Delay;
			areaOfEffect->Radius = Radius;
			areaOfEffect->Fields.FrameData.TotalTick = Tick;
			areaOfEffect->Fields.FrameData.AppliedTicks = 0;
			areaOfEffect->Fields.FrameData.ElapsedTime = 0;
			// Tick is the number of ticks over the lifetime: LifeTime 3 with Tick 6 gives 0.5
			// between ticks.
			areaOfEffect->Fields.FrameData.TimesBetweenTicks = LifeTime / Tick;

		}
	}

	[System.Serializable]
	public class AbilitySpec : AssetObject
	{
		public string AbilityName;

		public int GlobalCooldownGroup;
		public bool IgnoreGlobalCooldown;
		public FP Cooldown;
		public FP MovementSpeedPercentOnCasting;
		public FP CastingTime;
		public FP PostCastingDelay;
		public FP Range;
		public FP EnhanceRate;

		public AbilityFormSpecLink AbilityFormSpec;

		public AbilityTarget Target;
		public FP ResourceConsumeStaticAmount;
		public System.Collections.Generic.List<StatBasedCalculation> ResourceConsumeCalculation;

        public unsafe bool CheckCondition(Frame f, Character* sourceCharacter, Character* targetCharacter, out AbilityFailedReason failedReason)
        {
            // Form validation decides the outcome; the spec itself adds no checks here.
            return ((AbilityFormSpec)AbilityFormSpec).CheckCondition(f, this, sourceCharacter, targetCharacter, out failedReason);
        }

        public unsafe void Execute(Frame f, AbilitySocket* abilityUsed)
		{
			((AbilityFormSpec)AbilityFormSpec).Execute(f, abilityUsed);
			// The event is raised after the form has run, so any projectile or area entity already
			// exists.
			f.Events.OnAbilityExecuted(abilityUsed->Owner, this);
		}

		public unsafe bool HasEnoughResource(Statistic* statistic)
		{
			// The cost is computed from the same statistic as the owner's main resource. Equal is
			// enough: 30 mana against a cost of 30 returns true.
			return statistic->BaseStats((int)statistic->CharacterStatistic.MainResourceName)->CurrentValue >=
				ResourceToConsume(statistic);
		}

		public unsafe FP ResourceToConsume(Statistic* statistic)
		{
			// The cost is ResourceConsumeStaticAmount plus each calculation applied to the
			// statistic; with an empty list it is just the static amount.
			var amount = ResourceConsumeStaticAmount;
			for (int i = 0, cnt = ResourceConsumeCalculation.Count; i < cnt; ++i)
			{
				amount += ResourceConsumeCalculation[i].CalculateValue(statistic);
			}

			return amount;
		}
	}

	[System.Serializable]
	public class CharacterAbility : AssetObject
	{
		public FP GlobalCooldown;
		public System.Collections.Generic.List<AbilitySpecLink> Abilities;
	}
}
