/*
 * Spawns AI characters once every human player has sent player data, so that each match is filled
 * to five characters. OnPlayerDataSet counts ready players in the shared global state; GameSystem
 * also reads that counter to leave its Ready state. CreateAI builds each AI from a randomly chosen
 * human's runtime data. It randomises the AI's level, points and ability ids around that player's
 * values, copies that player's statistics raised by ten percent, and then raises OnAISpawned.
 * Every random draw goes through the frame's RNG, so all peers pick the same values.
 */
using System;
using System.Collections.Generic;
using Photon.Deterministic;

namespace Quantum
{
    public class AISpawnSystem : SystemBase, ISignalOnPlayerDataSet
    {

        /// <summary>
        /// The counter goes up on every call, not once per distinct player. CreateAI runs only on
        /// the call where the count equals PlayerCount, and only when the runtime config enables
        /// AI.
        /// </summary>
        public unsafe void OnPlayerDataSet(Frame f, PlayerRef playerIndex)
        {
            f.Global->ReadyPlayers++;
            if (f.RuntimeConfig.SpawnAI && f.PlayerCount == f.Global->ReadyPlayers)
            {
                CreateAI(f);
            }
        }

        public override void Update(Frame f)
        {

        }

        /// <summary>
        /// The three string arrays are pools of ability asset ids. Sockets 1 and 3 draw from
        /// ULTSpells, socket 0 draws from ActiveSpells, and every other socket draws from
        /// PassiveSpells.
        /// </summary>
        private unsafe void CreateAI(Frame f)
        {
            string[] ULTSpells = { "101001", "102001", "104001", "107001", "108001", "109001", "110001", "112001", "114001" };
            string[] ActiveSpells = { "103001", "106001", "123001" };
            string[] PassiveSpells = { "116001", "118001", "119001","122001"};

            var simpleAISpec = DB.FindAsset<SimpleAISpec>("BaseAISpec");
            // Holds the BaseInfo indices already taken in this call, so that no two AIs share one.
            List<int> bases = new List<int>();
            // Fills the match up to five characters; for example, 2 humans give 3 AIs. With five
            // or more humans the count is zero or negative and no AI is made.
            var count = 5 - f.PlayerCount;
            for (int i = 0; i < count; i++)
            {
                Character* character = f.CreateCharacter();
                character->IsAI = true;
                // AI player ids start past the humans at 10 plus PlayerCount. With 2 humans, the
                // first AI gets 12 and uses spawner 12 % 10 = 2. Using the id as Team puts each AI
                // on a team of its own.
                var playerIndex = 10 + i + f.PlayerCount;
                character->Player = playerIndex;
                character->Team = playerIndex;
                var index = f.RNG->Next(0, simpleAISpec.BaseInfo.Count);
                // Redraws until the index is unused, so BaseInfo needs at least as many entries as
                // there are AIs.
                while (bases.Contains(index))
                {
                    index = f.RNG->Next(0, simpleAISpec.BaseInfo.Count);
                }
                character->SpecIndex = index;
                bases.Add(index);

                character->CharacterSpec = DB.FindAsset<CharacterSpec>("AICharacter");
                character->DynamicBody.InitDynamic(character->CharacterSpec.shape, FP._1, DB.FindAsset<PhysicsMaterial>("BaseCharacterPhysicsMaterial"));
                character->Prefab.Current = character->CharacterSpec.prefabName;
                character->Transform2D.Position = f.Global->PlayerSpawners(playerIndex % 10)->SpawnPosition;
                character->FSM.InitialState = character->CharacterSpec.InitialState;
                character->FSM.CurrentState = character->CharacterSpec.InitialState;
                // Both FSM fields start at the spec's initial state before its enter logic runs on
                // the new character.
                character->FSM.CurrentState.EnterState(f, character);

                character->NavMeshUpdateRatio = FP._0_25;
                character->NavMeshTimeCounter = 0;
                character->NavMeshAgent.AgentConfig = character->CharacterSpec.AgentConfig.Instance;


                //Level setting
                var random = f.RNG->Next(0, f.PlayerCount);

                var runtimePlayer = f.GetPlayerData(random);
                // The level is drawn starting one below the player's level and then clamped to the
                // range 1 to 14. For example, a player at level 14 yields 13 or higher, and
                // anything above 14 becomes 14.
                character->level = (short)f.RNG->Next(runtimePlayer.Level - 1, runtimePlayer.Level + 2);
                if (character->level > 14) character->level = 14;
                if (character->level < 1) character->level = 1;
                // Points are drawn between 90% and 120% of the player's points and then truncated
                // to an int; for example, 100 points gives a value from 90 up to 120.
                character->point = (short)f.RNG->Next(runtimePlayer.Point * (1 - FP._0_10), runtimePlayer.Point * (1 + FP._0_20)).AsInt;

                //Ability & Statistic
                CharacterAbility characterAbility = runtimePlayer.CharacterAbility;

                // The global cooldown is 0.5 + 0.05 = 0.55 seconds.
                character->Abilities.GlobalCooldown = FP._0_50 + FP._0_05;
                character->Abilities.PostCastingDelayTimeLeft = 0;
                character->Abilities.IsAvailable = true;
                character->Abilities.CastingTimeLeft = 0;
                // -1 is not a valid socket index, so no ability starts out as being cast.
                character->Abilities.CastingAbilityIndex = -1;

                // Holds the ULTSpells indices already given to sockets 1 and 3, so the AI never
                // gets the same ult twice.
                List<int> usedUltSpells = new List<int>();

                for (int j = 0; j < character->Abilities.AbilitySocketsSize; j++)
                {
                    AbilitySocket* socket = character->Abilities.AbilitySockets[j];
                    // Each branch reads the player's ability id in the same socket only to find
                    // its level suffix. An id like "X_Lv5" splits into a second part "Lv5", which
                    // must parse as an integer, and that gives level 5. The id actually assigned
                    // comes from the branch's pool.
                    if (j == 1 || j == 3)
                    {
                        string guid = characterAbility.Abilities[j].Guid;
                        string[] guidLv = guid.Split('_');

                        var spellIndex = f.RNG->Next(0,ULTSpells.Length);
                        while (usedUltSpells.Contains(spellIndex))
                        {
                            spellIndex = f.RNG->Next(0, ULTSpells.Length);
                        }
                        usedUltSpells.Add(spellIndex);
                        guid = ULTSpells[spellIndex];

                        if (guidLv.Length > 1)
                        {
                            // For lv = 5, the new level is drawn starting at 4. It is capped at 11
                            // and appended as "_Lv4" and so on; a result of 1 or lower leaves the
                            // bare pool id.
                            int lv = int.Parse(guidLv[1].Replace("Lv", ""));
                            int newAbilLv = f.RNG->Next(lv - 1, lv + 2);
                            if (newAbilLv > 1)
                            {
                                if (newAbilLv >= 11) newAbilLv = 11;
                                guid += $"_Lv{newAbilLv}";
                            }
                        }
                        else
                        {
                            // With no level on the player's ability, a draw of 1 keeps the bare id
                            // and a draw of 2 appends "_Lv2".
                            int newAbilLv = f.RNG->Next(1, 3);
                            if (newAbilLv > 1)
                            {
                                guid += $"_Lv{newAbilLv}";
                            }
                        }
                        socket->AbilitySpec = DB.FindAsset<AbilitySpec>(guid);
                    }
                    else if (j == 0)
                    {
                        string guid = characterAbility.Abilities[j].Guid;
                        string[] guidLv = guid.Split('_');

                        var spellIndex = f.RNG->Next(0, ActiveSpells.Length);
                        guid = ActiveSpells[spellIndex];

                        if (guidLv.Length > 1)
                        {
                            int lv = int.Parse(guidLv[1].Replace("Lv", ""));
                            int newAbilLv = f.RNG->Next(lv - 1, lv + 2);
                            if (newAbilLv > 1)
                            {
                                if (newAbilLv >= 11) newAbilLv = 11;
                                guid += $"_Lv{newAbilLv}";
                            }
                        }
                        else
                        {
                            int newAbilLv = f.RNG->Next(1, 3);
                            if (newAbilLv > 1)
                            {
                                guid += $"_Lv{newAbilLv}";
                            }
                        }
                        socket->AbilitySpec = DB.FindAsset<AbilitySpec>(guid);
                    }
                    else
                    {
                        string guid = characterAbility.Abilities[j].Guid;
                        string[] guidLv = guid.Split('_');

                        var spellIndex = f.RNG->Next(0, PassiveSpells.Length);
                        guid = PassiveSpells[spellIndex];

                        if (guidLv.Length > 1)
                        {
                            int lv = int.Parse(guidLv[1].Replace("Lv", ""));
                            int newAbilLv = f.RNG->Next(lv - 1, lv + 2);
                            if (newAbilLv > 1)
                            {
                                if (newAbilLv >= 11) newAbilLv = 11;
                                guid += $"_Lv{newAbilLv}";
                            }
                        }
                        else
                        {
                            int newAbilLv = f.RNG->Next(1, 3);
                            if (newAbilLv > 1)
                            {
                                guid += $"_Lv{newAbilLv}";
                            }
                        }
                        socket->AbilitySpec = DB.FindAsset<AbilitySpec>(guid);
                    }                   

                    // This runs after every branch, so the looked-up AbilitySpec must exist for
                    // the composed id, suffix included.
                    socket->GlobalCooldownGroup = socket->AbilitySpec.GlobalCooldownGroup;
                    socket->IgnoreGlobalCooldown = socket->AbilitySpec.IgnoreGlobalCooldown;
                    socket->CooldownTimeLeft = 0;
                    socket->Owner = character->EntityRef;
                }

                //Statistic Ref
                character->Statistic.LastHitCharacter = EntityRefCharacter.None;
                character->Statistic.Team = playerIndex;
                // The AI refers to the same CharacterStatistic data as the chosen player. The
                // loops below then write boosted copies into the AI's own stat slots.
                character->Statistic.CharacterStatistic = runtimePlayer.CharacterStatistic;
                character->Statistic.StunDebuffs = 0;
                character->Statistic.IsControlable = true;

                for (int j = 0; j < character->Statistic.CharacterStatistic.BaseStats.Count; j++)
                {
                    var statData = character->Statistic.CharacterStatistic.BaseStats[j];
                    // Every base stat is raised by ten percent; for example, 100 becomes 110.
                    var value = statData.BaseValue * (1 + FP._0_10);

                    // Stat slots are indexed by the StatName enum value.
                    var statRef = character->Statistic.BaseStats((int)statData.StatName);
                    statRef->BaseValue = value;
                    statRef->FinalValue = value;
                    statRef->IsVital = statData.IsVital;
                    // Vital stats also start full, with the current value equal to the boosted
                    // base.
                    if (statRef->IsVital) statRef->CurrentValue = value;
                }

                for (int j = 0; j < character->Statistic.CharacterStatistic.BaseAttributes.Count; j++)
                {
                    var attributeData = character->Statistic.CharacterStatistic.BaseAttributes[j];
                    // Attributes get the same ten percent boost into slots indexed by
                    // AttributeName.
                    var value = attributeData.BaseValue * (1 + FP._0_10);

                    var attributeRef = character->Statistic.BaseAttributes((int)attributeData.AttributeName);
                    attributeRef->BaseValue = value;
                    attributeRef->FinalValue = value;
                }

                // Raised once per AI after it is fully set up.
                f.Events.OnAISpawned(character->EntityRef);
            }
        }
    }
}
