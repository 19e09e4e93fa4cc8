using System.Collections.Generic;
using Quantum.Example;
using Xunit;

// The asset DB is process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quantum.Tests
{
    /// <summary>
    /// Runs the shipped game through the example's host, as the program does.
    /// </summary>
    public static unsafe class TestKit
    {
        /// <summary>
        /// A match from the shipped data, ticked until it reaches the given state. Events are kept
        /// as "tick Description" lines in <paramref name="events"/>.
        /// </summary>
        public static Match Start(out List<string> events, int players = 1, bool ai = true, GameState until = GameState.Gaming, int seed = 1)
        {
            var match = new Match(players, seed, ai);
            var log = events = new List<string>();
            match.OnEvent = (tick, e) => log.Add($"{tick} {match.Describe(e)}");
            for (int i = 0; i < 2000 && match.State != until; i++)
                match.Tick();
            Assert.Equal(until, match.State);
            return match;
        }

        /// <summary>
        /// Human players only, in the Connecting state, with their characters in the game.
        /// </summary>
        public static Match Humans(int players, out List<string> events)
        {
            var match = Start(out events, players, ai: false, until: GameState.Connecting);
            match.Tick();
            return match;
        }

        /// <summary>
        /// Adds an asset of the test's own to the DB the match loaded.
        /// </summary>
        public static T Add<T>(T asset) where T : AssetObject
        {
            DB.Add(asset);
            return asset;
        }

        public static void Run(Match match, int ticks)
        {
            for (int i = 0; i < ticks; i++)
                match.Tick();
        }

        public static Character* Human(Match match, int player = 0)
        {
            var iterator = match.Frame.GetAllCharacters();
            while (iterator.Next())
            {
                if (!iterator.Current->IsAI && (int)iterator.Current->Player == player)
                    return iterator.Current;
            }
            return null;
        }
    }
}
