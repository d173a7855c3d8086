/*
 * Runs the on-screen domino match against the computer. It lays out the boneyard, the player's
 * rack and the computer's rack, and turns tap and drag gestures into take, play or reorder
 * requests on the game object. It reacts to the game's events by repositioning pieces. Computer
 * moves arrive as events and are animated over several Update frames; the matching ComputerFinal
 * call is made only when the piece arrives, so GetState commits any pending animation before
 * saving. LoadContent must run before Draw, Update or HandleInput, because it creates the game and
 * board they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace DSolitaire.Screens
{
    class DominoScreen : GameScreen
    {
        private int _dominoRows;
        /// <summary>
        /// Whole seconds of play, shown in the game-over statistics and saved with the state so the
        /// count resumes after a restore.
        /// </summary>
        private long _seconds;
        /// <summary>
        /// Game-clock reading that counts as zero elapsed seconds; zero means not captured yet, and
        /// Update fills it on the next frame of a started game.
        /// </summary>
        private double _intialTotalSeconds;
        private DominoGame game;
        private bool _showInstructions;
        private string _instructions;
        private Rectangle userBoardBounds;
        private Texture2D userBoard;
        /// <summary>
        /// Piece grabbed by the first FreeDrag sample over it; cleared by a tap or when the drag
        /// completes.
        /// </summary>
        private Domino _draggingPiece;
        /// <summary>
        /// Where the dragged piece started, restored when the drop is rejected.
        /// </summary>
        private Vector2 _draggingPieceOriginalPosition;
        /// <summary>
        /// Latch so ShowGameOver adds the game-over screen only once.
        /// </summary>
        private bool _showingOver;
        private Board _board;
        /// <summary>
        /// Pending animation of the computer drawing from the boneyard; stays set until
        /// CompleteTookOne hands the piece back to the game.
        /// </summary>
        private DominoEventArgs _computerTookOne;
        private DominoShotEventArgs _computerShotArgs;
        /// <summary>
        /// Per-frame step shared by both computer animations; Update advances only one animation
        /// per frame, so they never both use it.
        /// </summary>
        private Vector2 _computerShotVector;
        private Vector2 _computerShotDest;
        /// <summary>
        /// Any non-null marker shows the pass text; Update clears it 1500 ms after it is first
        /// seen.
        /// </summary>
        private Object _computerPassed = null;
        private Object _userPassed = null;
        /// <summary>
        /// Game time in milliseconds when the pass message was first seen by Update; zero means not
        /// stamped yet.
        /// </summary>
        private double _computerPassedMS = 0;
        private double _userPassedMS = 0;

        public DominoScreen()
        {

            // Only these gestures reach HandleInput: a tap takes from the boneyard, a free drag
            // moves a piece, and drag complete decides what the drop means.
            this.EnabledGestures = GestureType.Tap | GestureType.FreeDrag | GestureType.DragComplete;
        }

        public DominoGame TheGame
        {
            get { return game; }
        }
        public override void Draw(GameTime gameTime)
        {
            try
            {
                SpriteBatch sb = ScreenManager.SpriteBatch;

                sb.Begin();

                // The rack background is stretched to the viewport width minus 40, but
                // userBoardBounds keeps the texture width for hit tests.
                sb.Draw(userBoard, new Rectangle(userBoardBounds.X, userBoardBounds.Y, this.ScreenManager.GraphicsDevice.Viewport.Width - 40, userBoard.Height), Color.White);
                // Drawn from last to first, so index 0 ends up on top; GetDominoAt scans from
                // index 0 and therefore picks the visible piece.
                for (int index = game.Dominoes.Count - 1; index >= 0; index--)
                {
                    game.Dominoes[index].Draw(sb);
                }
                for (int index = 0; index < game.ComputerDominoes.Count; index++)
                {
                    game.ComputerDominoes[index].Draw(sb);
                }
                for (int index = 0; index < game.PlayerDominoes.Count; index++)
                {
                    game.PlayerDominoes[index].Draw(sb);
                }
                _board.Draw(sb);

                if (_showInstructions)
                {
                    sb.DrawString(ScreenManager.TitleFont, _instructions, new Vector2(230,50), Color.Gold);
                }
                if (_computerPassed != null)
                {
                    // The computer's pass text sits 200 px right of centre and the player's 200 px
                    // left, on the side where each rack's pieces are laid out.
                    sb.DrawString(ScreenManager.Font, Resources.Pass, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width /2 + 200, userBoardBounds.Top + 30), Color.Gold);
                }
                if (_userPassed != null)
                {
                    sb.DrawString(ScreenManager.Font, Resources.YouPass, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - 200, userBoardBounds.Top + 30), Color.Red);
                }
                sb.End();
                base.Draw(gameTime);
            }
            catch (Exception)
            {
            }
        }

        private Domino GetDominoAt(Vector2 location)
        {
            return GetDominoAt(new Point((int)location.X, (int)location.Y));
        }

        /// <summary>
        /// Checks the boneyard before the player's rack and never the computer's pieces, so those
        /// cannot be tapped or dragged; returns null when nothing is hit.
        /// </summary>
        private Domino GetDominoAt(Point pt)
        {
            for (int index = 0; index < game.Dominoes.Count; index++)
            {
                Domino domino = game.Dominoes[index];
                if (domino.Bounds.Contains(pt))
                {
                    return domino;
                }
            }
            for (int index = 0; index < game.PlayerDominoes.Count; index++)
            {
                Domino domino = game.PlayerDominoes[index];
                if (domino != null && domino.Bounds.Contains(pt))
                {
                    return domino;
                }
            }
            return null;
        }

        /// <summary>
        /// Commits pending computer animations first so the saved game includes the computer's
        /// move, then returns a two-element array of game state and seconds, the layout SetState
        /// reads back.
        /// </summary>
        internal object GetState()
        {
            CommitComputerChanges();
            return new object[] { game.GetState(), _seconds };
        }

        /// <summary>
        /// Each Complete call clears its field before calling the game; if that call raises a new
        /// computer event that starts another animation, the loop finishes it too.
        /// </summary>
        private void CommitComputerChanges()
        {
            while (_computerTookOne != null) CompleteTookOne();
            while (_computerShotArgs != null) CompleteShoot();
        }

        /// <summary>
        /// Displacement between two points; callers divide it by a frame count to get the per-frame
        /// step.
        /// </summary>
        private Vector2 GetVector(Vector2 from, Vector2 to)
        {
            return to - from;
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            // Back returns to the menu, but the gestures of the same call are still processed
            // below.
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                Solitaire.ShowMenu(ScreenManager);
            }
            try
            {
                foreach (GestureSample sample in input.Gestures)
                {
                    
                    // On the computer's turn every gesture is ignored.
                    if (game.IsPlayerTurn)
                    {
                        if (sample.GestureType == GestureType.Tap)
                        {
                            _draggingPiece = null;

                            Domino domino = GetDominoAt(sample.Position);

                            // Only boneyard pieces react to a tap; rack pieces ignore it.
                            if (domino != null && !game.IsOver && domino.IsInBoneyard)
                            {
                                game.Took(domino);
                            }
                        }
                        else if (sample.GestureType == GestureType.FreeDrag)
                        {
                            if (!game.IsOver)
                            {
                                // The piece is picked only on the first sample. Later samples keep
                                // moving it by the finger's delta without re-testing the hit, so a
                                // fast finger cannot lose it.
                                if (_draggingPiece == null)
                                {
                                    _draggingPiece = GetDominoAt(sample.Position);
                                    if (_draggingPiece != null)
                                    {
                                        _draggingPieceOriginalPosition = _draggingPiece.Position;
                                    }
                                }
                                if (_draggingPiece != null)
                                {
                                    _draggingPiece.Position += sample.Delta;
                                }
                            }
                        }
                        else if (sample.GestureType == GestureType.DragComplete)
                        {

                            if (!game.IsOver)
                            {
                                // when releasing
                                Domino piece = _draggingPiece;
                                bool shotOrTook = false;
                                if (piece != null)
                                {

                                    // Rebuilt from the current position, since the piece has moved
                                    // away from where its original bounds were.
                                    Rectangle pieceRectangle = new Rectangle((int) piece.Position.X,(int) piece.Position.Y, piece.Width, piece.Height);

                                    bool intersectsBoard = userBoardBounds.Intersects(pieceRectangle);

                                    // Boneyard piece dropped on the rack area is taken; rack piece
                                    // dropped outside the rack is played; rack piece dropped
                                    // inside the rack is reordered. A boneyard piece dropped
                                    // elsewhere just snaps back.
                                    if (piece.IsInBoneyard)
                                    {
                                        // user releases a domino on the boneyard -> take
                                        if (intersectsBoard)
                                        {
                                            shotOrTook = game.Took(piece);
                                        }

                                    }
                                    else if(!intersectsBoard)
                                    {
                                        // The end is chosen by the piece's centre against the
                                        // screen centre: on an 800-wide viewport, a 100-wide piece
                                        // at X 320 has centre 370 < 400, so it goes to the left
                                        // end.
                                        bool isToTheLeft = piece.Position.X + (piece.Width/2)< ScreenManager.GraphicsDevice.Viewport.Width /2;
                                        shotOrTook = game.Shot(piece, isToTheLeft);
                                    }
                                    else
                                    {
                                        shotOrTook = UserBoardAllowReorder(piece, pieceRectangle);
                                    }
                                    _draggingPiece = null;
                                    // Any rejected take, play or reorder returns the piece to
                                    // where the drag began.
                                    if (!shotOrTook)
                                    {
                                        // move to original position
                                        piece.Position = _draggingPieceOriginalPosition;
                                    }
                                }
                            }
                        }
                    }
                }
                base.HandleInput(gameTime, input);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lays out 28 pieces in two rows of 14 with 5 px gaps, centred on an 800 px width,
        /// starting one piece height from the top; the list must hold at least 28 entries. With
        /// width 40, a row spans 14*45=630 and starts at (800-630)/2=85; after index 13 the second
        /// row begins one height plus 10 px lower.
        /// </summary>
        private static void InitializeDominoes(List<Domino> dominoes)
        {
            int pieceWidth = dominoes[0].Width;
            int leftStart = (800 - 14 * (pieceWidth + 5)) / 2;
            int left = leftStart;
            int top = dominoes[0].Height;
            for (int index = 0; index < 28; index++)
            {
                dominoes[index].Position = new Vector2(left, top);
                left += pieceWidth + 5;

                if (index % 14 == 13)
                {
                    left = leftStart;
                    top += dominoes[0].Height + 10;
                }
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The game and board are created and every event handler is wired before any layout
            // runs, so the first events already find handlers.
            game = new DominoGame(ScreenManager);
            _board = new Board(game);

            game.GameStarted += new EventHandler(OnGameStarted);
            game.UserTookDomino += new EventHandler(OnUserTookDomino);
            game.UserPlacedDomino += new EventHandler(OnUserPlacedDomino);
            game.ComputerShot += new EventHandler<DominoShotEventArgs>(OnComputerShot);
            game.ComputerTookOne += new EventHandler<DominoEventArgs>(OnComputerTookOne);
            game.ComputerPass += new EventHandler(OnComputerPass);
            game.UserPass += new EventHandler(OnUserPass);
            userBoard = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/UserBoardLong");
            // The rack is anchored 15 px from the left and 5 px above the bottom of the viewport.
            userBoardBounds = new Rectangle(15, ScreenManager.GraphicsDevice.Viewport.Height - userBoard.Height - 5, userBoard.Width, userBoard.Height);

            InitializeDominoes(game.Dominoes);

            UpdateInstructions();
        }

        private void OnComputerPass(object sender, EventArgs e)
        {
            _computerPassed = new object();

        }

        private void OnComputerShot(object sender, DominoShotEventArgs e)
        {
            StartComputerAnimation(e);
        }

        private void OnComputerTookOne(object sender, DominoEventArgs e)
        {
            StartComputerTookOneAnimation(e);
        }

        private void OnGameStarted(object sender, EventArgs e)
        {
            // The clock restarts: _seconds and the baseline go to zero, so Update captures a new
            // baseline on the next frame.
            this.ScreenManager.Game.ResetElapsedTime();
            _intialTotalSeconds = 0;
            _seconds = 0;

            UpdateUserBoardPositions();
            UpdateComputerPositions();

        }
        private void OnUserPass(object sender, EventArgs e)
        {
            _userPassed = new object();
        }
        private void OnUserPlacedDomino(object sender, EventArgs e)
        {
            AudioManager.PlaySound("Shot");
            // The board layout is recalculated and both racks reflowed to close the gap left by
            // the played piece.
            _board.UpdatePositions();
            UpdateUserBoardPositions();
            UpdateComputerPositions();
        }
        private void OnUserTookDomino(object sender, EventArgs e)
        {
            AudioManager.PlaySound("Shot");
            UpdateUserBoardPositions();
            UpdateComputerPositions();
            // Before the game starts, each take fills the player's hand and only the instruction
            // count changes; once it has started, the boneyard is laid out again.
            if (game.Started)
            {
                UpdateDominoPositions();
            }
            else
            {
                UpdateInstructions();
            }
        }

        /// <summary>
        /// Expects the array produced by GetState. The baseline is zeroed so Update sets it to now
        /// minus the restored seconds and the count continues from there.
        /// </summary>
        internal void SetState(object data)
        {
            object[] array = (object[])data;
            game.SetState(array[0]);
            _seconds = (long)array[1];
            _intialTotalSeconds = 0;
            UpdateInstructions();
        }

        private void ShowGameOver()
        {
            _showingOver = true;
            int computerPoints = DominoGame.AddDots(game.ComputerDominoes);
            int userPoints = DominoGame.AddDots(game.PlayerDominoes);
            // The computer wins when its rack is empty or the player's total is larger; with 12
            // for the player against 8, the computer wins, and with 10 each the player gets the
            // congratulations title.
            bool computerWins = game.ComputerDominoes.Count == 0 || userPoints > computerPoints;
            string title;
            string message = string.Format(Resources.GameOverTotalTime, _seconds) + "\n" +
                string.Format(Resources.GameOvertTotalDominoesPlayed,game.Board.Count) + 
                string.Format(Resources.GameOverDominoStats, game.ComputerDominoes.Count, computerPoints,
                                           game.PlayerDominoes.Count, userPoints);
            if (computerWins)
            {
                title = Resources.GameOver;
            }
            else
            {
                title = Resources.Congratulations;
            }
            ScreenManager.AddScreen(new GameOverScreen(title, message, false));
        }

        /// <summary>
        /// The piece heads for the position of the board's first piece for the left end, or the
        /// last for the right, so the board must not be empty. The step is a fifteenth of the
        /// distance, about half a second at 30 fps.
        /// </summary>
        private void StartComputerAnimation(DominoShotEventArgs e)
        {
            _computerShotArgs = e;
            e.Domino.IsFromOponent = false;
            if (e.Left)
            {
                _computerShotDest = game.Board[0].Position;
            }
            else
            {
                _computerShotDest = game.Board[game.Board.Count - 1].Position;
            }
            _computerShotVector = GetVector(e.Domino.Position, _computerShotDest) / 15;
        }

        /// <summary>
        /// The piece heads one piece width left of the computer's first rack piece, or to the
        /// rack's right edge when that rack is empty, in ten steps.
        /// </summary>
        private void StartComputerTookOneAnimation(DominoEventArgs e)
        {
            _computerTookOne = e;
            if (game.ComputerDominoes.Count == 0)
            {
                _computerShotDest = new Vector2(userBoardBounds.Right - e.Domino.Width, userBoardBounds.Top);
            }
            else
            {
                _computerShotDest = new Vector2(game.ComputerDominoes[0].Position.X - e.Domino.Width, game.ComputerDominoes[0].Position.Y);
            }
            _computerShotVector = GetVector(e.Domino.Position, _computerShotDest) / 10;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            _showInstructions = false;
            if (!game.Started)
            {
                // Before the game starts, the instructions blink: shown during odd seconds of the
                // game clock, hidden in even ones.
                _showInstructions = (gameTime.TotalGameTime.Seconds % 2 == 1);
            }

            if (_computerPassed != null)
            {
                if (_computerPassedMS == 0)
                {
                    _computerPassedMS = gameTime.TotalGameTime.TotalMilliseconds;
                }
                // Cleared on the first frame at or after 1500 ms from the stamp: stamped at 40000
                // ms, cleared from 41500 ms.
                if (_computerPassedMS + 1500 <= gameTime.TotalGameTime.TotalMilliseconds)
                {
                    _computerPassedMS = 0;
                    _computerPassed = null;
                }
            }
            if (_userPassed != null)
            {
                if (_userPassedMS == 0)
                {
                    _userPassedMS = gameTime.TotalGameTime.TotalMilliseconds;
                }
                if (_userPassedMS + 1500 <= gameTime.TotalGameTime.TotalMilliseconds)
                {
                    _userPassedMS = 0;
                    _userPassed = null;
                }
            }
            // Once the game is over, the clock and the computer animations stop advancing.
            if (game.IsOver)
            {
                if (!_showingOver)
                {
                    ShowGameOver();
                }

            }
            else
            {
                if (game.Started)
                {
                    // A fresh game takes the current time as its baseline. A restored one
                    // subtracts the saved seconds: restored 95 s at a clock of 10 s gives a
                    // baseline of -85, so newSeconds is 95 at once.
                    if (_intialTotalSeconds == 0)
                    {
                        if (_seconds == 0)
                        {
                            _intialTotalSeconds = gameTime.TotalGameTime.TotalSeconds;
                        }
                        else
                        {
                            _intialTotalSeconds = gameTime.TotalGameTime.TotalSeconds - _seconds;
                        }
                    }

                    long newSeconds = (long)(gameTime.TotalGameTime.TotalSeconds - _intialTotalSeconds);
                    if (_seconds != newSeconds)
                    {
                        _seconds = newSeconds;
                    }
                }
                // The shot animation is advanced before a take animation, and only one of them per
                // frame.
                if (_computerShotArgs != null)
                {
                    _computerShotArgs.Domino.Position += _computerShotVector;
                    // Arrival is judged by Y alone: a played piece finishes once it reaches or
                    // passes the destination's Y going up, and a drawn piece once it reaches or
                    // passes it going down.
                    if (_computerShotArgs.Domino.Position.Y <= _computerShotDest.Y)
                    {
                        CompleteShoot();
                    }
                }
                else if (_computerTookOne != null)
                {
                    _computerTookOne.Domino.Position += _computerShotVector;
                    if (_computerTookOne.Domino.Position.Y >= _computerShotDest.Y)
                    {
                        CompleteTookOne();
                    }
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private void CompleteShoot()
        {
            // The field is cleared before the game call, so a computer event raised during that
            // call can start a new animation without being overwritten.
            DominoShotEventArgs aux = _computerShotArgs;
            _computerShotArgs = null;
            game.ComputerFinalShot(aux.Domino, aux.Left);
        }
        private void CompleteTookOne()
        {
            DominoEventArgs aux = _computerTookOne;
            _computerTookOne = null;
            game.ComputerFinalTookOne(aux.Domino);
        }

        private void UpdateComputerPositions()
        {
            if (game.ComputerDominoes.Count == 0)
            {
                return;
            }
            int pieceWidth = game.ComputerDominoes[0].Width;

            int viewportWidth = ScreenManager.GraphicsDevice.Viewport.Width;

            // Computer pieces overlap, each placed pieceWidth-20 after the previous one,
            // right-aligned 12 px inside the rack but never starting left of centre+12. Width 60,
            // 7 pieces, rack right 785: 785-60-12-280=433, which beats 412, and the last piece
            // starts at 673.
            int startLeft = Math.Max((viewportWidth / 2) + 12, userBoardBounds.Right - pieceWidth - 12 - (game.ComputerDominoes.Count *  (pieceWidth - 20)));

            for (int i = 0; i < game.ComputerDominoes.Count; i++)
            {
                Domino domino = game.ComputerDominoes[i];
                domino.Position = new Vector2(startLeft, userBoardBounds.Y + 10);
                startLeft += (pieceWidth - 20);
            }

        }

        /// <summary>
        /// Lays the boneyard in one centred row, 25 px above half the rack's top, with each piece's
        /// step the smaller of half the viewport divided by the count and the piece width minus 30.
        /// This layout only runs when the count leaves remainder 2 when divided by 3. With 14
        /// pieces, 800 wide and width 60, the step is min(28, 30)=28 and the row starts at
        /// (800-392)/2=204.
        /// </summary>
        private void UpdateDominoPositions()
        {
            // game is on play, lets position the dominoes
            if (game.Dominoes.Count == 0)
            {
                return;
            }

            int rows = 1;
            int rowDivisor = game.Dominoes.Count;
            if (rowDivisor % 3 == 2)
            {
                int areaWidth = this.ScreenManager.GraphicsDevice.Viewport.Width / 2;
                int pieceWidth = Math.Min(areaWidth / (rowDivisor), game.Dominoes[0].Width - 30);
                int startTop = this.userBoardBounds.Y / 2 -25;
                int startLeft = (this.ScreenManager.GraphicsDevice.Viewport.Width - (game.Dominoes.Count * pieceWidth)) / 2;
                for (int i = 0; i < game.Dominoes.Count; i++)
                {
                    game.Dominoes[i].Position = new Vector2(startLeft, startTop);
                    startLeft += pieceWidth;
                }
            }
            _dominoRows = rows;
        }

        private void UpdateInstructions()
        {
            // The hand is complete at seven; until then the text shows how many more to take,
            // afterwards the computer-turn text.
            int missing = 7 - game.PlayerDominoes.Count;
            if (missing > 0)
            {
                _instructions = string.Format(Resources.DominoInstructions, missing);
            }
            else
            {
                _instructions = Resources.ComputerTurnTake;
            }
        }

        private void UpdateUserBoardPositions()
        {
            // The player's pieces run left to right from 12 px inside the rack, with 1 px gaps.
            int startLeft = 12 + userBoardBounds.X;
            for (int index = 0; index < game.PlayerDominoes.Count; index++)
            {
                Domino domino = game.PlayerDominoes[index];
                domino.Position = new Vector2(startLeft, userBoardBounds.Y + 10);
                startLeft += domino.Width + 1;
            }
        }

        /// <summary>
        /// Moves the dragged piece to the slot of the first other rack piece its drop rectangle
        /// overlaps, reflows the rack and returns true. Returns false when the piece is not in the
        /// rack or overlaps nothing.
        /// </summary>
        private bool UserBoardAllowReorder(Domino piece, Rectangle draggingRectangle)
        {
            int indexOfPiece = game.PlayerDominoes.IndexOf(piece);
            if (indexOfPiece != -1)
            {


                for (int index = 0; index < game.PlayerDominoes.Count; index++)
                {
                    if (index != indexOfPiece)
                    {
                        Domino piece2 = game.PlayerDominoes[index];
                        if (piece2.Bounds.Intersects(draggingRectangle) && piece2 != piece)
                        {
                            // When moving right, removing the piece shifts the target down one
                            // slot. Piece 1 dropped on piece 4 is removed, the target becomes 3,
                            // and inserting at 3 puts it just before the target, as a leftward
                            // move does.
                            if (indexOfPiece < index)
                            {
                                index--;
                            }
                            game.PlayerDominoes.RemoveAt(indexOfPiece);
                            game.PlayerDominoes.Insert(index, piece);


                            UpdateUserBoardPositions();
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
