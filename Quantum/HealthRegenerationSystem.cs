/*
 * Heals every character every 2.5 seconds while the state is Gaming or Connecting. Each heal is a
 * quarter of the character's final HpRegen value, and heals below 1 are skipped. The timer lives
 * in the global state.
 */
using Photon.Deterministic;

namespace Quantum
{
    public class HealthRegenerationSystem : SystemBase
    {
        public override unsafe void Update(Frame f)
        {
            if ((f.Global->State != GameState.Gaming) && (f.Global->State != GameState.Connecting))
                return;

            // After a tick the timer resets to zero, so any time past 2.5 seconds is dropped.
            if (f.Global->HPRegenTimer >= FP._2 + FP._0_50)
            {
                f.Global->HPRegenTimer = FP._0;
                var iterator = f.GetAllCharacters();
                while (iterator.Next())
                {
                    var character = iterator.Current;                    
                    // For example, an HpRegen of 8 heals 2 per tick, while 3 gives 0.75, which is
                    // skipped.
                    var hpRegen = character->Statistic.BaseStats((int)StatName.HpRegen)->FinalValue * FP._0_25;
                    if (hpRegen >= FP._1)
                    {
                        f.Signals.ControlVital(character, character, StatName.Hp, VitalControlType.Heal, hpRegen, false, true);
                    }
                }
            }
            f.Global->HPRegenTimer += f.DeltaTime;
        }
    }
}
