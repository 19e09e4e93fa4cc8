/*
 * Exercises the frame through matches built by TestKit or by Fresh, covering serialized and copied
 * state, the text dump, per-player input, deferred character destruction and per-system disabling.
 * Checksums stand for whole-state equality throughout. Each test builds its own match, so no frame
 * state is carried between tests.
 */
using System;
using Photon.Deterministic;
using Quantum.Example;
using Xunit;

namespace Quantum.Tests
{
    /// <summary>
    /// The frame as the host and the systems use it.
    /// </summary>
    public unsafe class FrameTests
    {
        /// <summary>
        /// A new match that has not ticked yet: its frame holds no player data, so it can take a
        /// deserialized or copied state.
        /// </summary>
        static Match Fresh()
        {
            // One player, seed 1 and computer fighters on, in the order TestKit.Start passes them;
            // events are dropped because nothing here reads them.
            return new Match(1, 1, true) { OnEvent = (tick, e) => { } };
        }

        [Fact]
        public void SerializedFrameRestoresInFreshFrameAndRunsOnTheSame()
        {
            var a = TestKit.Start(out _);
            TestKit.Run(a, 120);
            var b = Fresh();
            // a, started until Gaming and then run 120 ticks, is serialized and read straight into
            // b's frame, which has never ticked.
            b.Frame.Deserialize(a.Frame.Serialize());
            Assert.Equal(a.Frame.CalculateChecksum(), b.Frame.CalculateChecksum());
            Assert.Equal(5, b.Frame.GetPlayerData(0).Level);
            Assert.Equal("CA_Mage", b.Frame.GetPlayerData(0).CharacterAbility.Guid);

            // The restored state is whole: both frames go on alike.
            b.Frame.Number = a.Frame.Number;
            TestKit.Run(a, 300);
            TestKit.Run(b, 300);
            Assert.Equal(a.Frame.CalculateChecksum(), b.Frame.CalculateChecksum());

            // Adding one fixed-point unit to a single global must change the checksum, which shows
            // that the equal checksums above carry meaning.
            b.Frame.Global->GameOverTimeLeft += FP._1;
            Assert.NotEqual(a.Frame.CalculateChecksum(), b.Frame.CalculateChecksum());
        }

        [Fact]
        public void CopyFromCopiesTheStateNotAReference()
        {
            var a = TestKit.Start(out _);
            var b = Fresh();
            b.Frame.CopyFrom(a.Frame);
            Assert.Equal(a.Frame.CalculateChecksum(), b.Frame.CalculateChecksum());
            // b has never ticked, so its Gaming state can only have come from the copy.
            Assert.Equal(GameState.Gaming, b.State);
            Assert.Equal(TestKit.Human(a)->Transform2D.Position, TestKit.Human(b)->Transform2D.Position);
            Assert.NotNull(b.Frame.GetPlayerData(0));

            // Running a alone must move its checksum away from b while b stays in Gaming; a shared
            // reference would move both.
            TestKit.Run(a, 60);
            Assert.NotEqual(a.Frame.CalculateChecksum(), b.Frame.CalculateChecksum());
            Assert.Equal(GameState.Gaming, b.State);
        }

        [Fact]
        public void DumpFrameListsTheGlobals()
        {
            var a = TestKit.Start(out _);
            // The dump opens with a Globals section, with each field on its own line indented two
            // spaces as name and value, and later has an Entities section.
            var dump = a.Frame.DumpFrame();
            Assert.StartsWith("Globals", dump);
            Assert.Contains("  State: Gaming", dump);
            Assert.Contains($"  GameOverTimeLeft: {a.Frame.Global->GameOverTimeLeft}", dump);
            Assert.Contains("Entities", dump);
        }

        [Fact]
        public void DumpShowsTextAndArrayElementsAndStopsAtABackReference()
        {
            Fresh();
            var dump = FrameDiffer.Dump("AI", DB.FindAsset<SimpleAISpec>("BaseAISpec"));
            Assert.Contains("\n  Guid: BaseAISpec", dump);
            // A list element inside the asset shows as an indexed line with its fields two spaces
            // deeper; carriage returns are stripped so either line ending passes.
            Assert.Contains("      [0]\n        Name: Ada", dump.Replace("\r", ""));

            var loop = new object[1];
            // The array holds itself, so following references would never end; the dump must print
            // (cycle) where it repeats.
            loop[0] = loop;
            Assert.Equal("Loop\n  [0]: (cycle)\n", FrameDiffer.Dump("Loop", loop).Replace("\r", ""));
        }

        [Fact]
        public void PlayerInputRoundTripsAndOutOfRangePlayerThrows()
        {
            var f = Fresh().Frame;
            var target = new EntityRefCharacter { _index = 3, _version = 2, _type = EntityTypes.Character };
            // Frame 1 is set before the first input so that the input on frame 2 has a previous
            // frame to compare presses with.
            f.Number = 1;
            f.SetPlayerInput(0, new Input { Movement = new FPVector2(1, -2), FacingAngle = FP._0_50, Ability2 = true, Target = target, AbilityTargetPosition = new FPVector2(4, 5), IsInGameScene = true });
            var input = f.GetPlayerInput(0);
            Assert.Equal(new FPVector2(1, -2), input->Movement);
            Assert.Equal(FP._0_50, input->FacingAngle);
            // A button given on a frame for the first time counts as newly pressed; a button left
            // unset is not down.
            Assert.True(input->Ability2.WasPressed);
            Assert.False(input->Ability1.IsDown);
            Assert.Equal(target, input->Target);
            Assert.Equal(new FPVector2(4, 5), input->AbilityTargetPosition);
            Assert.True(input->IsInGameScene);

            // A button held into the next frame is down but no longer newly pressed.
            f.Number = 2;
            f.SetPlayerInput(0, new Input { Ability2 = true });
            Assert.True(f.GetPlayerInput(0)->Ability2.IsDown);
            Assert.False(f.GetPlayerInput(0)->Ability2.WasPressed);

            // Fresh has one player, so index 1 is already out of range, as is any negative index.
            Assert.Throws<ArgumentOutOfRangeException>(() => f.SetPlayerInput(1, new Input()));
            Assert.Throws<ArgumentOutOfRangeException>(() => { f.GetPlayerInput(-1); });
        }

        [Fact]
        public void DestroyedCharacterStaysUntilCleanupThenItsSlotIsReused()
        {
            var m = TestKit.Start(out _);
            var f = m.Frame;
            var human = TestKit.Human(m);
            var old = human->EntityRef;
            // Destruction is deferred: the pointer still resolves to the same character, and
            // CreateCharacter throws while that character still holds its storage.
            f.DestroyCharacter(old);
            Assert.True(f.GetCharacter(old) == human);
            Assert.Throws<InvalidOperationException>(() => { f.CreateCharacter(); });

            // Cleanup after the simulation step completes the removal, so neither the old ref nor
            // the human lookup finds it.
            f.PostSimulateCleanup();
            Assert.False(f.CharacterExists(old));
            Assert.True(TestKit.Human(m) == null);

            var created = f.CreateCharacter();
            // The freed storage is handed out again at the same address under a new EntityRef, so
            // the stale ref still reports no character.
            Assert.True(created == human);
            Assert.True(created->EntityRef != old);
            Assert.False(f.CharacterExists(old));
            Assert.True(f.CharacterExists(created->EntityRef));
        }

        [Fact]
        public void SystemDisableStopsThatSystemsUpdate()
        {
            var m = TestKit.Start(out _);
            var g = m.Frame.Global;
            var timeLeft = g->GameOverTimeLeft;
            m.Tick();
            Assert.True(g->GameOverTimeLeft < timeLeft);

            // With GameSystem off the game-over timer stops while the HP regen timer keeps
            // changing, so that timer is advanced by some other system.
            m.Frame.SystemDisable<GameSystem>();
            timeLeft = g->GameOverTimeLeft;
            var regenTimer = g->HPRegenTimer;
            TestKit.Run(m, 30);
            Assert.Equal(timeLeft, g->GameOverTimeLeft);
            Assert.NotEqual(regenTimer, g->HPRegenTimer);

            // Only a system of exactly that type is disabled; no other bit is set.
            var disabled = g->SystemsDisabled;
            m.Frame.SystemDisable<SystemBase>();
            Assert.Equal(disabled, g->SystemsDisabled);
        }
    }
}
