using System;
using System.Collections.Generic;
using System.Linq;
using DSolitaire;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DSolitaire.Tests
{
    /// <summary>
    /// The one Solitaire game of the test run, started with one frame, and the ways a test plays it.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly Solitaire Game = new Solitaire();
        public readonly ScreenManager Screens;

        public GameFixture()
        {
            Game.RunOneFrame();
            Screens = Game.Components.OfType<ScreenManager>().Single();
        }

        public void Dispose() => Game.Dispose();

        public GameScreen Top => Screens.GetTopMost();

        public static readonly Vector2 SolitaireButton = new Vector2(200, 110);
        public static readonly Vector2 DominoButton = new Vector2(450, 110);
        public static readonly Vector2 OptionsButton = new Vector2(700, 110);
        public static readonly Vector2 HelpButton = new Vector2(325, 305);

        /// <summary>
        /// Shows the main menu, taps the button at the point and lets the menu act on it.
        /// </summary>
        public GameScreen FromMenu(Vector2 button)
        {
            Solitaire.ShowMenu(Screens);
            Frames();
            Tap(button);
            Frames(2);
            return Top;
        }

        internal static Domino Tile(BaseDominoGame game, int number1, int number2) =>
            game.Dominoes.Concat(game.PlayerDominoes).Concat(game.Board)
                .Concat((game as DominoGame)?.ComputerDominoes ?? new List<Domino>())
                .First(d => d.Number1 == number1 && d.Number2 == number2);

        public void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// Hands the gestures to the top screen, as the ScreenManager does in a frame.
        /// </summary>
        public void Input(params GestureSample[] gestures)
        {
            var input = new InputState();
            input.Gestures.AddRange(gestures);
            Top.HandleInput(new GameTime(), input);
        }

        /// <summary>
        /// Presses Escape, the phone's Back button, for the top screen.
        /// </summary>
        public void Back()
        {
            var input = new InputState { CurrentKeyboardState = new KeyboardState(Keys.Escape) };
            Top.HandleInput(new GameTime(), input);
        }

        public void Tap(Vector2 position) => Input(Gesture(GestureType.Tap, position, Vector2.Zero));

        public void Tap(Rectangle bounds) => Tap(bounds.Center.ToVector2());

        /// <summary>
        /// Taps the first boneyard tile, count times.
        /// </summary>
        internal void TakeTiles(BaseDominoGame game, int count)
        {
            for (int i = 0; i < count; i++)
                Tap(game.Dominoes[0].Bounds);
        }

        /// <summary>
        /// Drags from the middle of the rectangle to the point and lets go.
        /// </summary>
        public void Drag(Rectangle from, Vector2 to)
        {
            Vector2 start = from.Center.ToVector2();
            Input(Gesture(GestureType.FreeDrag, start, Vector2.Zero),
                  Gesture(GestureType.FreeDrag, to, to - start),
                  Gesture(GestureType.DragComplete, Vector2.Zero, Vector2.Zero));
        }

        static GestureSample Gesture(GestureType type, Vector2 position, Vector2 delta) =>
            new GestureSample(type, TimeSpan.Zero, position, Vector2.Zero, delta, Vector2.Zero);
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
