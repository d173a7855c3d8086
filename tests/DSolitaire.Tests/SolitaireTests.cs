/*
 * Tests the solitaire game, driven through the screen with taps and drags or directly through Took
 * and Shot. Taking five tiles starts a game; a dragged hand tile is played on the board or,
 * dropped on another hand tile, reorders the hand. CanShootLeft and CanShootRight follow the
 * line's open ends and report whether a tile must be turned to fit, and Shot and Took refuse moves
 * the rules forbid. A full hand with nothing to play loses and its dialog starts another game,
 * while an empty pile and hand win. Started builds a game directly with a chosen hand.
 */
using System.Linq;
using DSolitaire.Screens;
using Microsoft.Xna.Framework;
using Xunit;

namespace DSolitaire.Tests
{
    [Collection("Game")]
    public class SolitaireTests
    {
        readonly GameFixture fixture;

        public SolitaireTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        static Domino Tile(BaseDominoGame game, int number1, int number2) => GameFixture.Tile(game, number1, number2);

        SolitaireGame NewGameFromMenu() =>
            Assert.IsType<SolitaireScreen>(fixture.FromMenu(GameFixture.SolitaireButton)).TheGame;

        /// <summary>
        /// A started game with these five tiles in hand.
        /// </summary>
        SolitaireGame Started(params (int, int)[] hand)
        {
            // Each Took must succeed, and the fifth one starts the game.
            var game = new SolitaireGame(fixture.Screens);
            foreach (var (a, b) in hand)
                Assert.True(game.Took(Tile(game, a, b)));
            Assert.True(game.Started);
            return game;
        }

        [Fact]
        public void TakeFiveThenPlayATileFromTheHand()
        {
            var game = NewGameFromMenu();
            fixture.TakeTiles(game, 5);
            Assert.True(game.Started);
            // 28 tiles less the 5 taken leaves 23.
            Assert.Equal(23, game.Dominoes.Count);

            var tile = game.PlayerDominoes[2];
            fixture.Drag(tile.Bounds, new Vector2(200, 150));

            Assert.Equal(new[] { tile }, game.Board);
            Assert.Equal(4, game.PlayerDominoes.Count);
            Assert.DoesNotContain(tile, game.PlayerDominoes);
        }

        [Fact]
        public void DroppingAHandTileOnAnotherReordersTheHand()
        {
            var game = NewGameFromMenu();
            fixture.TakeTiles(game, 5);
            var hand = game.PlayerDominoes.ToArray();

            // Dropping the first tile on the fourth moves it just before the fourth, giving 1, 2,
            // 0, 3, 4.
            fixture.Drag(hand[0].Bounds, hand[3].Bounds.Center.ToVector2());

            Assert.Equal(new[] { hand[1], hand[2], hand[0], hand[3], hand[4] }, game.PlayerDominoes);
            Assert.Empty(game.Board);
        }

        [Fact]
        public void TilesFitTheEndsOfTheLineAndTheEndsFollowTheShots()
        {
            var game = Started((3, 5), (3, 6), (2, 5), (1, 4), (0, 0));
            bool inverted;

            // On an empty board any tile fits without turning.
            Assert.True(game.CanShootLeft(Tile(game, 1, 4), out inverted));
            Assert.False(inverted);
            // The line is 3-5: 3 on the left, 5 on the right.
            Assert.True(game.Shot(Tile(game, 3, 5), true));

            // 3-6 must be turned to 6-3 so its 3 meets the left 3; 2-5 is turned to 5-2 to meet
            // the right 5.
            Assert.True(game.CanShootLeft(Tile(game, 3, 6), out inverted));
            Assert.True(inverted);
            Assert.True(game.CanShootRight(Tile(game, 2, 5), out inverted));
            Assert.True(inverted);
            // 2-3 already has its 3 on the right side, and 5-6 its 5 on the left, so neither is
            // turned.
            Assert.True(game.CanShootLeft(Tile(game, 2, 3), out inverted));
            Assert.False(inverted);
            Assert.True(game.CanShootRight(Tile(game, 5, 6), out inverted));
            Assert.False(inverted);
            // 1-4 matches neither end.
            Assert.False(game.CanShootLeft(Tile(game, 1, 4), out inverted));
            Assert.False(game.CanShootRight(Tile(game, 1, 4), out inverted));

            // true plays on the left end, false on the right.
            Assert.True(game.Shot(Tile(game, 3, 6), true));
            Assert.True(game.Shot(Tile(game, 2, 5), false));
            // The line is now 6-3 3-5 5-2: 6 on the left, 2 on the right.
            Assert.True(game.CanShootLeft(Tile(game, 4, 6), out inverted));
            Assert.True(game.CanShootRight(Tile(game, 2, 6), out inverted));
            Assert.False(inverted);
            // 3-4 no longer fits on the right, whose end is now 2.
            Assert.False(game.CanShootRight(Tile(game, 3, 4), out inverted));
        }

        [Fact]
        public void ShotAndTookRefuseWhatTheRulesForbid()
        {
            // One tile taken does not start the game, so the shot is refused.
            var game = new SolitaireGame(fixture.Screens);
            var first = game.Dominoes[0];
            game.Took(first);
            Assert.False(game.Shot(first, true));
            Assert.Empty(game.Board);

            game = Started((3, 5), (1, 4), (0, 0), (1, 1), (2, 2));
            // With five in hand, taking 6-6 is refused and the hand stays at five.
            Assert.False(game.Took(Tile(game, 6, 6)));
            Assert.Equal(5, game.PlayerDominoes.Count);

            Assert.True(game.Shot(Tile(game, 3, 5), true));
            // 1-4 fits neither 3 nor 5, so it stays in the hand.
            Assert.False(game.Shot(Tile(game, 1, 4), false));
            Assert.Single(game.Board);
            Assert.Contains(Tile(game, 1, 4), game.PlayerDominoes);
            // 3-5 is on the board, not in the boneyard, so taking it is refused.
            Assert.False(game.Took(Tile(game, 3, 5)));
            Assert.Equal(4, game.PlayerDominoes.Count);
        }

        [Fact]
        public void FullHandWithNoFitLosesAndTheDialogStartsAnotherGame()
        {
            var game = NewGameFromMenu();
            foreach (var (a, b) in new[] { (3, 5), (0, 0), (1, 1), (1, 4), (2, 2) })
                Assert.True(game.Took(Tile(game, a, b)));
            // The ends are 3 and 5 and none of the four left in hand fits, but with four in hand
            // the game goes on.
            Assert.True(game.Shot(Tile(game, 3, 5), true));
            Assert.False(game.IsOver);

            // 4-4 fills the hand to five with nothing fitting 3 or 5, so the game is lost.
            Assert.True(game.Took(Tile(game, 4, 4)));
            Assert.True(game.IsOver);
            Assert.True(game.Lost);

            // Two frames let the screen bring up the game over dialog; the tap at (400, 335)
            // starts another game.
            fixture.Frames(2);
            Assert.IsType<GameOverScreen>(fixture.Top);
            fixture.Tap(new Vector2(400, 335));
            var next = Assert.IsType<SolitaireScreen>(fixture.Top);
            Assert.NotSame(game, next.TheGame);
        }

        [Fact]
        public void EmptyPileAndHandWin()
        {
            var game = Started((3, 5), (5, 6), (0, 0), (1, 1), (2, 2));
            // With the boneyard empty and the doubles removed, only 3-5 and 5-6 are in hand.
            game.Dominoes.Clear();
            game.PlayerDominoes.RemoveAll(d => d.Number1 == d.Number2);

            Assert.True(game.Shot(Tile(game, 3, 5), true));
            Assert.False(game.IsOver);
            // 5-6 meets the right 5; with hand and pile empty the game is won.
            Assert.True(game.Shot(Tile(game, 5, 6), false));
            Assert.True(game.IsOver);
            Assert.False(game.Lost);
        }
    }
}
