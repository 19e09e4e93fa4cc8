/*
 * Loads the asset DB and session file, builds the systems and one Frame, then advances that frame
 * one tick per call. Each Tick numbers the frame, feeds player data and input, runs the enabled
 * systems in SystemSetup order, and passes the tick's events to OnEvent. Describe and Show turn an
 * event into one text line by reflection for the default OnEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Deterministic;
using Quantum;
using Quantum.Core;

namespace Quantum.Example
{
    /// <summary>
    /// The session: one frame with the systems of SystemSetup, run tick by tick as the engine's
    /// session runs it. Input comes from Input(tick, player); events go to OnEvent, oldest first.
    /// </summary>
    public unsafe class Match
    {
        public readonly Frame Frame;
        public readonly SystemBase[] Systems;
        readonly RuntimePlayer[] _players;

        public Func<int, int, Input> Input = (tick, player) => new Input { IsInGameScene = true };
        public Action<int, EventBase> OnEvent;

        public Match(int humanPlayers, int seed, bool spawnAI, string assetsDir = null)
        {
            assetsDir = assetsDir ?? AssetLoader.DefaultDir;
            AssetLoader.LoadDB(assetsDir);
            var (runtimeConfig, players) = AssetLoader.LoadSession(assetsDir);
            // Only the first humanPlayers entries of the session are kept, and their count becomes
            // the frame's PlayerCount.
            _players = players.Take(humanPlayers).ToArray();
            runtimeConfig.SpawnAI = spawnAI;
            runtimeConfig.Seed = seed;
            var simulationConfig = new SimulationConfig();
            Systems = SystemSetup.CreateSystems(runtimeConfig, simulationConfig);
            // Fixed step of 1/60, so 60 ticks make one simulated second.
            Frame = new Frame(Systems, new DeterministicSessionConfig { PlayerCount = _players.Length }, runtimeConfig, simulationConfig, FP._1 / 60);
            foreach (var system in Systems)
                system.OnInit(Frame);
            OnEvent = (tick, e) => Console.WriteLine($"{tick,6} {Describe(e)}");
        }

        public GameState State => Frame.Global->State;

        public void Tick()
        {
            var f = Frame;
            // The number is raised before anything runs, so the first tick is 1, and that is when
            // the raw player data goes over.
            f.Number++;
            for (int i = 0; i < _players.Length; i++)
            {
                // The players' data goes over once, as raw RPC bytes.
                if (f.Number == 1)
                    f.SetRawRpc(i, RuntimePlayer.ToByteArray(_players[i]));
                f.SetPlayerInput(i, Input(f.Number, i));
            }
            f.PreSimulatePrepare();
            ((IFrameInternal)f).UpdatePlayerData();
            for (int i = 0; i < Systems.Length; i++)
            {
                if (f.SystemIsEnabled(i))
                    Systems[i].Update(f);
            }
            f.PostSimulateCleanup();

            var events = new List<EventBase>();
            // The frame links events newest first through _tail. Reading the list backwards hands
            // them to OnEvent oldest first.
            for (var e = ((IFrameInternal)f).EventHead; e != null; e = e._tail)
                events.Add(e);
            for (int i = events.Count - 1; i >= 0; i--)
                OnEvent(f.Number, events[i]);
            f.Reset();
        }

        /// <summary>
        /// Runs until the match is Completed or the tick limit is reached.
        /// </summary>
        public void Run(int tickLimit)
        {
            // From a fresh match, a limit of 12000 runs ticks 1 to 12000 unless the state reaches
            // Completed sooner.
            while (Frame.Number < tickLimit && State != GameState.Completed)
                Tick();
        }

        public string Describe(EventBase e)
        {
            var props = e.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // Only the event's own public properties are shown. An EventHit with Damage 5 would
            // print "Hit Damage=5".
            return e.GetType().Name.Substring("Event".Length) + string.Concat(props.Select(p => $" {p.Name}={Show(p.GetValue(e))}"));
        }

        string Show(object value)
        {
            switch (value)
            {
                case null: return "-";
                case FPVector2 v: return $"({v.X}, {v.Y})";
                case Buff b: return b.BuffSpec.Guid;
                // A buff ref whose buff no longer exists falls through to the reflection checks
                // below.
                case EntityRefBuff r when Frame.BuffExists(r): return Frame.GetBuff(r)->BuffSpec.Guid;
            }
            var type = value.GetType();
            var asset = type.GetProperty("Asset");
            if (asset != null)
                return ((AssetObject)asset.GetValue(value))?.Guid ?? "-";
            // Entity refs are found by their _index field. Version 0 prints "-", and an
            // EntityRefCharacter with index 3 prints "Character#3".
            var index = type.GetField("_index", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (index != null)
                return (int)type.GetField("_version", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(value) == 0
                    ? "-" : $"{type.Name.Substring("EntityRef".Length)}#{index.GetValue(value)}";
            return value.ToString();
        }
    }
}
