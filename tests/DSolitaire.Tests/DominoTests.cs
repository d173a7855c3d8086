/*
 * Tests the domino game against the computer, either driving it through the screen with taps,
 * drags and frames, or setting a position directly and calling the game's methods. Position builds
 * a game at a level, plays the opening by taking seven tiles, then replaces the hands, board and
 * boneyard with the given tiles. The computer's moves never finish on their own here: the
 * ComputerTookOne and ComputerShot handlers queue them, and they complete only when
 * FinishComputerMoves runs the queue, so each test chooses the moment the computer's turn ends.
 * All tests share the one game of the Game collection fixture.
 */
using System.Collections.Generic;
using System.Linq;
using DSolitaire.Screens;
using Microsoft.Xna.Framework;
using Xunit;

namespace DSolitaire.Tests
{
    [Collection("Game")]
    public class DominoTests
    {
        readonly GameFixture fixture;
        /// <summary>
        /// Holds the computer's pending final moves in the order the game announced them.
        /// </summary>
        readonly Queue<System.Action> computerMoves = new Queue<System.Action>();

        public DominoTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        static Domino Tile(DominoGame game, int a, int b) => GameFixture.Tile(game, a, b);

        static List<Domino> Tiles(DominoGame game, params (int, int)[] numbers) =>
            numbers.Select(n => Tile(game, n.Item1, n.Item2)).ToList();

        /// <summary>
        /// A game at the level whose computer moves wait in computerMoves, as the screen's
        /// animations make them wait, set to this position after the opening.
        /// </summary>
        DominoGame Position(int level, (int, int)[] player, (int, int)[] computer, (int, int)[] board, (int, int)[] boneyard)
        {
            // Level is static and read when the game is built, so it is set first and put back to
            // 2 at the end for the other tests.
            Solitaire.Level = level;
            var game = new DominoGame(fixture.Screens);
            // The handlers queue the final calls instead of making them, so the computer's draw or
            // play stays pending until FinishComputerMoves.
            game.ComputerTookOne += (s, e) => computerMoves.Enqueue(() => game.ComputerFinalTookOne(e.Domino));
            game.ComputerShot += (s, e) => computerMoves.Enqueue(() => game.ComputerFinalShot(e.Domino, e.Left));
            // Each take removes the front boneyard tile, so index 0 gives a new tile every time.
            for (int i = 0; i < 7; i++)
                game.Took(game.Dominoes[0]);
            // Completes the computer's opening draws so the game counts as started.
            FinishComputerMoves();
            Assert.True(game.Started);

            // All four lists are built before any is assigned, because Tile searches the game's
            // current lists; assigning one by one would hide tiles moved out of a list already
            // replaced.
            var lists = (Tiles(game, player), Tiles(game, computer), Tiles(game, board), Tiles(game, boneyard));
            (game.PlayerDominoes, game.ComputerDominoes, game.Board, game.Dominoes) = lists;
            Solitaire.Level = 2;
            return game;
        }

        /// <summary>
        /// Loops until the queue is empty, so moves queued by a move being run are run as well.
        /// </summary>
        void FinishComputerMoves()
        {
            while (computerMoves.Count > 0)
                computerMoves.Dequeue()();
        }

        [Fact]
        public void TakeSevenPlayATileAndTheComputerAnswers()
        {
            var screen = Assert.IsType<DominoScreen>(fixture.FromMenu(GameFixture.DominoButton));
            var game = screen.TheGame;
            fixture.TakeTiles(game, 7);
            Assert.Equal(7, game.PlayerDominoes.Count);
            Assert.False(game.IsPlayerTurn);

            // Each screen update advances 33 ms; the loop stops early once the turn is the
            // player's.
            var time = new GameTime(System.TimeSpan.FromSeconds(1), System.TimeSpan.FromMilliseconds(33));
            for (int i = 0; i < 200 && !game.IsPlayerTurn; i++)
                screen.Update(time, false, false);
            Assert.True(game.Started);
            Assert.Equal(7, game.ComputerDominoes.Count);
            // 28 tiles less the player's 7 and the computer's 7 leaves 14 in the boneyard.
            Assert.Equal(14, game.Dominoes.Count);

            var tile = game.PlayerDominoes[0];
            // The point (200, 150) lies on the board, so the drop plays the tile.
            fixture.Drag(tile.Bounds, new Vector2(200, 150));
            Assert.Equal(new[] { tile }, game.Board);
            Assert.False(game.IsPlayerTurn);

            for (int i = 0; i < 500 && !game.IsPlayerTurn; i++)
                screen.Update(time, false, false);
            Assert.True(game.IsPlayerTurn);
            // The computer played one tile, after drawing any it needed.
            Assert.Equal(2, game.Board.Count);
            // The player holds 6 and the board 2, so 28 - 6 - 2 = 20 are left between the
            // computer's hand and the boneyard, however many it drew.
            Assert.Equal(20, game.ComputerDominoes.Count + game.Dominoes.Count);
        }

        [Fact]
        public void AfterTheStartThePlayerTakesOnlyWhenNothingFits()
        {
            // 3-4 fits the 3 of 3-5, so taking from the boneyard is refused.
            var game = Position(1, new[] { (3, 4), (1, 1) }, new[] { (6, 6) }, new[] { (3, 5) }, new[] { (0, 0), (2, 2) });
            Assert.False(game.Took(Tile(game, 0, 0)));

            // With 3-4 gone only 1-1 is left, which fits neither 3 nor 5, so taking is allowed and
            // the turn stays with the player.
            game.PlayerDominoes.RemoveAt(0);
            Assert.True(game.Took(Tile(game, 0, 0)));
            Assert.Equal(2, game.PlayerDominoes.Count);
            Assert.True(game.IsPlayerTurn);
        }

        [Fact]
        public void AfterThePlayersPassTheComputerPlaysOnceAndTheTurnComesBack()
        {
            // After 0-3 the ends are 0 and 5; the computer plays 5-6, the player's 1-2 fits
            // neither 0 nor 6 with an empty boneyard and passes, then the computer plays 2-6,
            // leaving an end of 2 that 1-2 fits.
            var game = Position(1, new[] { (0, 3), (1, 2) }, new[] { (5, 6), (2, 6), (2, 3) }, new[] { (3, 5) }, new (int, int)[0]);
            int passes = 0;
            game.UserPass += (s, e) => passes++;

            Assert.True(game.Shot(Tile(game, 0, 3), true));
            FinishComputerMoves();

            Assert.Equal(1, passes);
            Assert.Equal(Tiles(game, (0, 3), (3, 5), (5, 6), (2, 6)), game.Board);
            Assert.Equal(Tiles(game, (2, 3)), game.ComputerDominoes);
            Assert.True(game.IsPlayerTurn);
            Assert.False(game.IsOver);
        }

        [Fact]
        public void NobodyCanPlayEndsTheGameAndShowsEveryTile()
        {
            // After 0-3 the ends are 0 and 5; neither 2-2 nor 1-1 fits and the boneyard is empty,
            // so nobody can move.
            var game = Position(1, new[] { (0, 3), (1, 1) }, new[] { (2, 2) }, new[] { (3, 5) }, new (int, int)[0]);
            Assert.True(game.Shot(Tile(game, 0, 3), true));
            FinishComputerMoves();

            Assert.True(game.IsOver);
            // The computer's remaining tile is no longer marked IsFromOponent once the game is
            // over.
            Assert.False(Tile(game, 2, 2).IsFromOponent);
        }

        [Fact]
        public void TheComputersLastTileEndsTheGame()
        {
            // The computer's 5-6 fits the 5 end and is its only tile.
            var game = Position(1, new[] { (0, 3), (1, 1) }, new[] { (5, 6) }, new[] { (3, 5) }, new[] { (4, 4) });
            Assert.True(game.Shot(Tile(game, 0, 3), true));
            // Not over yet: the computer's play still waits in the queue.
            Assert.False(game.IsOver);
            FinishComputerMoves();

            Assert.Empty(game.ComputerDominoes);
            Assert.True(game.IsOver);
        }

        [Theory]
        [InlineData(1, 0, 3)]
        [InlineData(2, 5, 6)]
        [InlineData(3, 5, 6)]
        public void EachLevelChoosesItsTile(int level, int number1, int number2)
        {
            // First fit plays 0-3 and lets the player go out with 0-1; a search plays 5-6 and
            // leaves the player blocked.
            var game = Position(level, new[] { (0, 1) }, new[] { (0, 3), (5, 6) }, new[] { (3, 5) }, new (int, int)[0]);
            // Captures the tile the computer announces through ComputerShot.
            Domino chosen = null;
            game.ComputerShot += (s, e) => chosen = e.Domino;

            // A separate Computer at the given level makes the choice on the prepared position.
            Assert.True(new DominoGame.Computer(game, level).Shot());
            Assert.Equal(Tile(game, number1, number2), chosen);
            // 0 + 3 + 5 + 6 = 14, and an empty list adds to 0.
            Assert.Equal(14, DominoGame.AddDots(Tiles(game, (0, 3), (5, 6))));
            Assert.Equal(0, DominoGame.AddDots(new List<Domino>()));
        }
    }
}
