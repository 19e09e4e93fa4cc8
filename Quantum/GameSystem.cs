/*
 * Runs the match state machine. OnInit starts at Ready when AI is enabled, otherwise at
 * Connecting, which Update never leaves. From Ready the match moves to StartDone, then Gaming,
 * then GameOver, then Completed. Ready waits for AISpawnSystem's ReadyPlayers counter to match
 * PlayerCount. It then waits until all humans are in the scene or a 10 second countdown runs out.
 * A 3 second countdown reused on the same field leads to Gaming. The game ends after 180 seconds
 * or when fewer than two characters are alive. Every change goes through ChangeState so the view
 * hears about it.
 */
using Photon.Deterministic;
using Quantum.Core;

namespace Quantum
{
    public class GameSystem : SystemBase, ISignalOnCharacterDeath
    {
        /// <summary>
        /// Counts living characters only while Gaming. A count of 1 or 0 means at most one is left
        /// standing, which ends the match.
        /// </summary>
        public unsafe void OnCharacterDeath(Frame f, Character* diedCharacter)
        {
            var count = 0;
            if (f.Global->State == GameState.Gaming)
            {
                var iterator = f.GetAllCharacters();
                while (iterator.Next())
                {
                    var character = iterator.Current;
                    if (!character->IsDead)
                    {
                        count++;
                    }
                }
                if (count < 2)
                {
                    ChangeState(f, GameState.GameOver);
                }
            }
        }

        public override unsafe void OnInit(Frame f)
        {
            if (f.RuntimeConfig.SpawnAI)
            {
                ChangeState(f, GameState.Ready);
                f.Global->GameStartCountDown = 10;
                f.Global->GameOverTimeLeft = 180;
                // Only the AI mode reseeds the global RNG here, from the runtime config's seed.
                f.Global->RngSession = new RNGSession(f.RuntimeConfig.Seed);
            }
            else
            {
                ChangeState(f, GameState.Connecting);
            }
            // Runs in both modes so the spawner slots are ready before AISpawnSystem reads them.
            InitializeGlobalSpawners(f);
        }

        public override unsafe void Update(Frame f)
        {
            if (f.Global->State == GameState.Ready)
            {
                // If no human character exists, this stays false and only the countdown can start
                // the game.
                var allHumansInScene = false;
                if (f.PlayerCount == f.Global->ReadyPlayers)
                {
                    var iterator = f.GetAllCharacters();
                    while (iterator.Next())
                    {
                        var character = iterator.Current;
                        if (!character->IsAI)
                        {
                            // Stops at the first human not yet in the game scene; allHumansInScene
                            // holds only when every human is in.
                            var input = f.GetPlayerInput((int)character->Player);
                            if (input == null || !input->IsInGameScene)
                            {
                                allHumansInScene = false;
                                break;
                            }
                            else
                            {
                                allHumansInScene = true;
                            }
                        }
                    }

                    // The countdown only runs once every player is ready.
                    f.Global->GameStartCountDown -= f.DeltaTime;
                    if (f.Global->GameStartCountDown < 0 || allHumansInScene)
                    {
                        // The same field now holds the 3 second StartDone countdown.
                        f.Global->GameStartCountDown = 3;
                        ChangeState(f, GameState.StartDone);
                    }
                }
            }
            else if (f.Global->State == GameState.StartDone)
            {
                f.Global->GameStartCountDown -= f.DeltaTime;
                if (f.Global->GameStartCountDown < 0)
                {
                    // The countdown is clamped at zero so it never stays negative.
                    f.Global->GameStartCountDown = 0;
                    ChangeState(f, GameState.Gaming);
                }
            }
            else if (f.Global->State == GameState.Gaming)
            {
                f.Global->GameOverTimeLeft -= f.DeltaTime;
                if (f.Global->GameOverTimeLeft < 0)
                {
                    f.Global->GameOverTimeLeft = 0;
                    ChangeState(f, GameState.GameOver);
                }
            }
            else if (f.Global->State == GameState.GameOver)
            {
                // Removes every buff and destroys every projectile before gameplay systems are
                // stopped.
                var characterIterator = f.GetAllCharacters();
                while (characterIterator.Next())
                {
                    f.Signals.RemoveAllBuffs(characterIterator.Current);
                }
                var projectileIterator = f.GetAllProjectiles();
                while (projectileIterator.Next())
                {
                    f.DestroyProjectile(projectileIterator.Current);
                }
                f.SystemDisable<PhysicsSystemPre>();
                f.SystemDisable<CharacterSystem>();
                f.SystemDisable<StatusSystem>();
                f.SystemDisable<CharacterMovementSystem>();
                f.SystemDisable<AbilitySystem>();
                f.SystemDisable<ProjectileAbilitySystem>();
                f.SystemDisable<AreaOfEffectAbilitySystem>();
                f.SystemDisable<LavaSystem>();
                f.SystemDisable<HealthRegenerationSystem>();
                f.SystemDisable<AISpawnSystem>();
                f.SystemDisable<AISystem>();
                // Disabling itself means this cleanup runs only once. Completed has no branch, so
                // it is final.
                f.SystemDisable<GameSystem>();
                f.Events.OnGameOver();
                ChangeState(f, GameState.Completed);
            }
        }

        /// <summary>
        /// Every state write goes through here so that each change raises OnGameStateChanged.
        /// </summary>
        private unsafe void ChangeState(Frame f, GameState state)
        {
            f.Global->State = state;
            f.Events.OnGameStateChanged(state);
        }

        public unsafe void InitializeGlobalSpawners(Frame f)
        {
            // The map's UserAsset must be a SpawnersData, or the cast throws.
            var playerSpawners = (SpawnersData)f.Map.UserAsset.Instance;
            for (int i = 0; i < playerSpawners.PlayerSpawners.Length; i++)
            {
                var globalSpawner = f.Global->PlayerSpawners(i);
                *globalSpawner = playerSpawners.PlayerSpawners[i];
            }
            // Global slots beyond the map's spawners are marked inactive. For example, 5 map
            // spawners leave slots 5 and up unused.
            for (int i = playerSpawners.PlayerSpawners.Length; i < f.Global->PlayerSpawnersSize; i++)
            {
                var globalSpawner = f.Global->PlayerSpawners(i);
                globalSpawner->IsActive = false;
            }
        }
    }
}
