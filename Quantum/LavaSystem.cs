/*
 * Applies the runtime config's lava debuff to a living character that touches a static collider
 * tagged "Lava". This only happens while the state is Gaming or Connecting. It first walks the
 * character's linked list of applied buffs, so the trigger firing on every frame of contact does
 * not stack the debuff.
 */
using Photon.Deterministic;
using System;

namespace Quantum
{
    public class LavaSystem : SystemBase, ISignalOnTriggerStatic
    {
        public unsafe void OnTriggerStatic(Frame f, StaticCollisionInfo info)
        {
            if ((f.Global->State != GameState.Gaming) && (f.Global->State != GameState.Connecting))
                return;

            if (info.StaticData.Tag != "Lava")
                return;
            var entityType = info.Entity->EntityRef.Type;
            if (entityType != EntityTypes.Character) 
                return;

            var character = f.GetCharacter((EntityRefCharacter)info.Entity->EntityRef);
            if (character->IsDead)
                return;            

            var hasLavaDebuff = false;
            var buffRef = character->Statistic.AppliedBuffs.Head;
            // Follows NextBuffRef links from the head until None, matching on the debuff asset's
            // Guid.
            while (buffRef != EntityRefBuff.None)
            {
                var buff = f.GetBuff(buffRef);
                if (buff->BuffSpec.Guid == f.RuntimeConfig.LavaDebuff.Guid)
                {
                    hasLavaDebuff = true;
                    break;
                }
                buffRef = buff->NextBuffRef;
            }

            if (!hasLavaDebuff)
            {
                f.Signals.ApplyBuff(f.RuntimeConfig.LavaDebuff, character->Transform2D.Position, character, character);
            }
        }

        public override void Update(Frame f)
        {

        }
    }
}
