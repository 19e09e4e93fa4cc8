using Photon.Deterministic;

namespace Quantum
{
    /// <summary>
    /// Runs the state machine of every computer fighter while the match is on.
    /// </summary>
    public class AISystem : SystemBase
    {
        public override unsafe void Update(Frame f)
        {
            var iterator = f.GetAllCharacters();
            while (iterator.Next())
            {
                var character = iterator.Current;
                // Checked per fighter: a death raised by an earlier fighter can end the match.
                if (!character->IsAI || f.Global->State != GameState.Gaming)
                    continue;

                // CastingRestDecision ends the rest once CastDelay is below zero; FollowAction
                // re-aims when NavMeshTimeCounter reaches NavMeshUpdateRatio.
                character->CastDelay -= f.DeltaTime;
                character->NavMeshTimeCounter += f.DeltaTime;
                StateMachinesManager.UpdateStateMachine(f, character);
            }
        }
    }
}
