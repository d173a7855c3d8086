/*
 * Tests how the game answers the phone service's lifecycle events, raised here by hand. Closing
 * followed by Launching must bring back the sound and level settings. Deactivated followed by
 * Activated must rebuild a running solitaire or domino game in a new screen with the same tiles,
 * while a finished game leaves nothing in State and its screen stays. Settings are put back in
 * finally blocks so later tests on the shared fixture see the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DSolitaire.Screens;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Xunit;

namespace DSolitaire.Tests
{
    [Collection("Game")]
    public class LifecycleTests
    {
        readonly GameFixture fixture;
        readonly PhoneApplicationService phone = PhoneApplicationService.Current;

        public LifecycleTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Writes each tile's numbers, position and flags into one string, so two games compare as
        /// equal strings.
        /// </summary>
        static string Describe(IEnumerable<Domino> dominoes) =>
            string.Join(" ", dominoes.Select(d => $"{d.Number1}{d.Number2}@{d.Position}{d.IsInverted}{d.IsFromOponent}{d.IsInBoneyard}"));

        /// <summary>
        /// The | marks keep boneyard, hand and board apart, so a tile in the wrong list changes the
        /// text.
        /// </summary>
        static string Describe(BaseDominoGame game) =>
            Describe(game.Dominoes) + "|" + Describe(game.PlayerDominoes) + "|" + Describe(game.Board);

        [Fact]
        public void ClosingThenLaunchingBringsTheSettingsBack()
        {
            try
            {
                AudioManager.Mute = true;
                Solitaire.Level = 3;
                // Closing stores the settings; they are then changed so Launching must restore
                // them, not just keep them.
                phone.RaiseClosing();
                AudioManager.Mute = false;
                Solitaire.Level = 1;

                phone.RaiseLaunching();
                Assert.True(AudioManager.Mute);
                Assert.Equal(3, Solitaire.Level);
            }
            finally
            {
                AudioManager.Mute = false;
                Solitaire.Level = 2;
                // Closing again stores the defaults, so any later Launching reads those.
                phone.RaiseClosing();
            }
        }

        [Fact]
        public void SuspendAndResumeRebuildsASolitaireGame()
        {
            var screen = Assert.IsType<SolitaireScreen>(fixture.FromMenu(GameFixture.SolitaireButton));
            var game = screen.TheGame;
            fixture.TakeTiles(game, 5);
            fixture.Drag(game.PlayerDominoes[0].Bounds, new Vector2(200, 150));
            // Two updates at total times of 10 s and 52 s; the rebuilt screen's state is expected
            // to carry 42, their gap.
            screen.Update(new GameTime(TimeSpan.FromSeconds(10), TimeSpan.Zero), false, false);
            screen.Update(new GameTime(TimeSpan.FromSeconds(52), TimeSpan.Zero), false, false);
            var before = Describe(game);

            phone.RaiseDeactivated();
            phone.RaiseActivated();

            var restored = Assert.IsType<SolitaireScreen>(fixture.Top);
            // A new screen replaces the old one, so the tiles must come from the saved state.
            Assert.NotSame(screen, restored);
            Assert.True(restored.TheGame.Started);
            Assert.Equal(before, Describe(restored.TheGame));
            Assert.Equal(42L, ((object[])restored.GetState())[1]);
        }

        [Fact]
        public void SuspendAndResumeRebuildsADominoGame()
        {
            var screen = Assert.IsType<DominoScreen>(fixture.FromMenu(GameFixture.DominoButton));
            var game = screen.TheGame;
            fixture.TakeTiles(game, 7);

            // Suspending completes the computer's opening, which the screen was still showing.
            phone.RaiseDeactivated();
            // Taken after deactivation, since suspending completes the computer's opening and
            // changes the tiles.
            var before = Describe(game) + "|" + Describe(game.ComputerDominoes);
            phone.RaiseActivated();

            var restored = Assert.IsType<DominoScreen>(fixture.Top).TheGame;
            Assert.NotSame(game, restored);
            Assert.True(restored.Started);
            Assert.Equal(7, restored.ComputerDominoes.Count);
            Assert.Equal(before, Describe(restored) + "|" + Describe(restored.ComputerDominoes));
        }

        [Fact]
        public void AFinishedGameIsNotKept()
        {
            var screen = Assert.IsType<SolitaireScreen>(fixture.FromMenu(GameFixture.SolitaireButton));
            var game = screen.TheGame;
            // Same sequence as the losing test: after 3-5 is played, taking 4-4 fills the hand
            // with no fit and ends the game.
            foreach (var (a, b) in new[] { (3, 5), (0, 0), (1, 1), (1, 4), (2, 2) })
                game.Took(GameFixture.Tile(game, a, b));
            game.Shot(GameFixture.Tile(game, 3, 5), true);
            game.Took(GameFixture.Tile(game, 4, 4));
            Assert.True(game.IsOver);

            phone.RaiseDeactivated();
            // A finished game stores no game type, so nothing is rebuilt on activation.
            Assert.False(phone.State.ContainsKey("gameType"));
            phone.RaiseActivated();
            // The old screen stays on top rather than being replaced.
            Assert.Same(screen, fixture.Top);
        }
    }
}
