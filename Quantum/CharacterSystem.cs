using Photon.Deterministic;

namespace Quantum
{
    /// <summary>
    /// Creates a human player's character at the player's spawner when its data arrives, and
    /// takes its body out of physics when it dies.
    /// </summary>
    public class CharacterSystem : SystemBase, ISignalOnPlayerDataSet, ISignalOnCharacterDeath
    {
        public unsafe void OnPlayerDataSet(Frame f, PlayerRef player)
        {
            // Data sent again for a player that is already in the game makes no second character.
            var iterator = f.GetAllCharacters();
            while (iterator.Next())
            {
                if (!iterator.Current->IsAI && (int)iterator.Current->Player == (int)player)
                    return;
            }

            var runtimePlayer = f.GetPlayerData(player);
            var spawner = f.Global->PlayerSpawners((int)player);

            Character* character = f.CreateCharacter();
            character->Player = player;
            character->Team = runtimePlayer.Team;
            character->CharacterSpec = spawner->CharacterSpec;
            character->Transform2D.Position = spawner->SpawnPosition;
            character->Transform2D.Rotation = spawner->SpawnRotation;
            character->DynamicBody.InitDynamic(character->CharacterSpec.shape, FP._1, DB.FindAsset<PhysicsMaterial>("BaseCharacterPhysicsMaterial"));
            character->Prefab.Current = character->CharacterSpec.prefabName;
            character->NavMeshAgent.AgentConfig = character->CharacterSpec.AgentConfig.Instance;

            CharacterAbility characterAbility = runtimePlayer.CharacterAbility;
            character->Abilities.GlobalCooldown = characterAbility.GlobalCooldown;
            character->Abilities.IsAvailable = true;
            character->Abilities.CastingAbilityIndex = -1;
            for (int i = 0; i < character->Abilities.AbilitySocketsSize; i++)
            {
                AbilitySocket* socket = character->Abilities.AbilitySockets[i];
                socket->AbilitySpec = characterAbility.Abilities[i];
                socket->GlobalCooldownGroup = socket->AbilitySpec.GlobalCooldownGroup;
                socket->IgnoreGlobalCooldown = socket->AbilitySpec.IgnoreGlobalCooldown;
                socket->Owner = character->EntityRef;
            }

            // StatusSystem fills the statistic from the player's data.
            f.Signals.OnCharacterInitialised(character);
            f.Events.OnPlayerInGame(character->EntityRef);
        }

        /// <summary>
        /// A computer fighter's DeadAction does the same for its own body.
        /// </summary>
        public unsafe void OnCharacterDeath(Frame f, Character* diedCharacter)
        {
            if (!diedCharacter->IsAI)
                diedCharacter->DynamicBody.Enabled = false;
        }

        public override void Update(Frame f)
        {

        }
    }
}
