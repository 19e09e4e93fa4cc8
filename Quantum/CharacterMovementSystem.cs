using Photon.Deterministic;

namespace Quantum
{
    /// <summary>
    /// Moves and turns each living human character from its input, at its MoveSpeed stat.
    /// </summary>
    public class CharacterMovementSystem : SystemBase
    {
        public override unsafe void Update(Frame f)
        {
            if ((f.Global->State != GameState.Gaming) && (f.Global->State != GameState.Connecting))
                return;

            var iterator = f.GetAllCharacters();
            while (iterator.Next())
            {
                var character = iterator.Current;
                if (character->IsAI || character->IsDead)
                    continue;

                // Stunned or knocked-back characters neither move nor turn.
                if (character->Statistic.StunDebuffs > 0 || !character->Statistic.IsControlable)
                    continue;

                var input = f.GetPlayerInput((int)character->Player);
                var speed = character->Statistic.BaseStats((int)StatName.MoveSpeed)->FinalValue;
                // While casting, the speed is the casting ability's percentage of it, e.g. 50
                // halves it.
                if (character->Abilities.CastingAbilityIndex >= 0)
                {
                    var castingSpec = character->Abilities.AbilitySockets[character->Abilities.CastingAbilityIndex]->AbilitySpec;
                    speed = speed * castingSpec.MovementSpeedPercentOnCasting * FP._0_01;
                }

                character->Transform2D.Position += input->Movement.Normalized * speed * f.DeltaTime;
                // The facing a cast set holds until the cast has executed.
                if (character->Abilities.CastingAbilityIndex < 0)
                    character->Transform2D.Rotation = input->FacingAngle;
            }
        }
    }
}
