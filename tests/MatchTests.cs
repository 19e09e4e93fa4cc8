/*
 * Runs whole matches through Match.Tick and Run, checking the order of game states a shipped match
 * passes through and that the start countdown holds until every human reports being in the scene.
 */
using System.Collections.Generic;
using System.Linq;
using Quantum.Example;
using Xunit;

namespace Quantum.Tests
{
    public unsafe class MatchTests
    {
        [Fact]
        public void ShippedMatchRunsToCompletedByDeathOrTimer()
        {
            var m = new Match(1, 1, true);
            var events = new List<string>();
            m.OnEvent = (tick, e) => events.Add(m.Describe(e));
            m.Run(20000);

            Assert.Equal(GameState.Completed, m.State);
            // State changes are logged as OnGameStateChanged with the new state after '=', and
            // they must come in exactly this order.
            Assert.Equal(new[] { "Ready", "StartDone", "Gaming", "GameOver", "Completed" },
                events.Where(e => e.StartsWith("OnGameStateChanged")).Select(e => e.Split('=')[1]));
            Assert.Single(events, "OnGameOver");

            var alive = 0;
            for (var it = m.Frame.GetAllCharacters(); it.Next();)
                alive += it.Current->IsDead ? 0 : 1;
            // Over by the last fighter standing, or by the timer after a death or none.
            Assert.True(alive <= 1 || m.Frame.Global->GameOverTimeLeft == 0);
            Assert.True(events.Any(e => e.StartsWith("OnCharacterDeath")) || m.Frame.Global->GameOverTimeLeft == 0);
        }

        [Fact]
        public void TheCountdownWaitsForEveryHumanInTheScene()
        {
            var m = new Match(2, 1, true) { OnEvent = (tick, e) => { } };
            // Only player 0 reports being in the game scene, so 300 ticks leave the match waiting
            // in Ready; one tick after both report it, the countdown has started.
            m.Input = (tick, player) => new Input { IsInGameScene = player == 0 };
            TestKit.Run(m, 300);
            Assert.Equal(GameState.Ready, m.State);
            m.Input = (tick, player) => new Input { IsInGameScene = true };
            m.Tick();
            Assert.Equal(GameState.StartDone, m.State);
        }
    }
}
