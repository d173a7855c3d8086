/*
 * Runs one domino solitaire game on screen. LoadContent creates the SolitaireGame, so it must run
 * before Draw, Update or HandleInput touch it. Touch gestures become game actions: taps and drops
 * take from the boneyard, drops off the user board shoot a piece, and drops on the board reorder
 * the hand. Game events then move the pieces, refresh the count and play a sound. Update runs the
 * instruction blink and the seconds timer, and adds a GameOverScreen once the game ends. GetState
 * and SetState save and restore the game together with the elapsed seconds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace DSolitaire.Screens
{
	class SolitaireScreen : GameScreen
	{
		/// <summary>
		/// Whole elapsed seconds shown in the ticker and saved by GetState; the shown value is
		/// current TotalSeconds minus _intialTotalSeconds.
		/// </summary>
		long _seconds;
		string _dominoesLeftText = "";
		string _secondsText = "";
		bool _showInstructions;
		string _instructions;

		/// <summary>
		/// Centered horizontally with its bottom 10 pixels above the viewport bottom; used both to
		/// lay out the hand and to decide where a drop landed.
		/// </summary>
		Rectangle userBoardBounds;
		Texture2D userBoard;
		/// <summary>
		/// Set by the first FreeDrag sample that hits a piece and kept across samples until
		/// DragComplete or a Tap clears it; the original position lets a refused move snap back.
		/// </summary>
		Domino _draggingPiece;
		Vector2 _draggingPieceOriginalPosition;
		/// <summary>
		/// Set once by ShowGameOver so Update adds only one GameOverScreen.
		/// </summary>
		bool _showingOver;
		Texture2D _ticker;
		Vector2 _dominoesLeftBoxPos;
		Vector2 _dominoesLeftTextPos;
		Vector2 _secondsTextPos;
		Vector2 _secondsBoxPos;
		/// <summary>
		/// Boneyard row count of the last layout; UpdateDominoPositions lays pieces out again only
		/// when the row count changes.
		/// </summary>
		int _dominoRows;
		SolitaireGame game;
		Board _board;

		public SolitaireScreen()
		{
			this.EnabledGestures = GestureType.Tap | GestureType.FreeDrag | GestureType.DragComplete;
		}

		/// <summary>
		/// The currently in progress or over game.
		/// </summary>
		internal SolitaireGame TheGame
		{
			get { return game; }
		}

		/// <summary>
		/// TotalGameTime seconds at which the timer reads zero; 0 means not yet set, and the next
		/// Update sets it.
		/// </summary>
		double _intialTotalSeconds;

		/// <summary>
		/// Draw Update
		/// </summary>
		/// <param name="gameTime">Game Time</param>
		public override void Draw(GameTime gameTime)
		{
			try
			{
				SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

				spriteBatch.Begin();

				spriteBatch.Draw(userBoard, userBoardBounds, Color.White);

				// The boneyard is drawn from last to first, so index 0 is drawn on top;
				// GetDominoAt scans from index 0, so a touch picks the piece that is visible on
				// top.
				for (int i = game.Dominoes.Count - 1; i >= 0; i--)
				{
					game.Dominoes[i].Draw(spriteBatch);
				}

				// The hand is drawn after the boneyard, so it covers any boneyard piece dragged
				// over it.
				for (int i = 0; i < game.PlayerDominoes.Count; i++)
				{
					game.PlayerDominoes[i].Draw(spriteBatch);
				}

				_board.Draw(spriteBatch);

				if (_showInstructions)
				{
					spriteBatch.DrawString(this.ScreenManager.TitleFont,
										   _instructions,
										   new Vector2(230, 50),
										   Color.Gold);
				}

				if (game.Started)
				{
					spriteBatch.Draw(_ticker, _dominoesLeftBoxPos, Color.White);
					spriteBatch.DrawString(this.ScreenManager.TitleFont, _dominoesLeftText, _dominoesLeftTextPos, Color.White);
					spriteBatch.Draw(_ticker, _secondsBoxPos, Color.White);
					spriteBatch.DrawString(this.ScreenManager.TitleFont, _secondsText, _secondsTextPos, Color.White);
				}

				spriteBatch.End();

				base.Draw(gameTime);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Get the Domino at the given location
		/// </summary>
		/// <param name="location">Position</param>
		/// <returns>Domino</returns>
		private Domino GetDominoAt(Vector2 location)
		{
			// Float coordinates are truncated toward zero before the hit test.
			return GetDominoAt(new Point((int)location.X, (int)location.Y));
		}

		/// <summary>
		/// Get the Domino at the given location
		/// </summary>
		/// <param name="pt">Position</param>
		/// <returns>Domino</returns>
		private Domino GetDominoAt(Point pt)
		{
			// Checks the boneyard before the hand and returns the first piece whose Bounds contain
			// the point, or null if none does.
			for (int i = 0; i < game.Dominoes.Count; i++)
			{
				Domino d = game.Dominoes[i];
				Rectangle checkRect = d.Bounds;

				if (checkRect.Contains(pt))
				{
					return d;
				}
			}

			for (int i = 0; i < game.PlayerDominoes.Count; i++)
			{
				Domino d = game.PlayerDominoes[i];

				if (d != null)
				{
					if (d.Bounds.Contains(pt))
					{
						return d;
					}
				}

			}

			return null;
		}


		private void UpdateInstructions()
		{
			// Counts how many more pieces the hand needs to reach 5, e.g. 2 held gives 3; at 5 or
			// more the previous text is kept.
			int inputRequired = 5 - game.PlayerDominoes.Count;
			if (inputRequired > 0)
			{
				_instructions = string.Format(Resources.DominoInstructions, inputRequired);
			}
		}

		/// <summary>
		/// Handle input events (touch, etc)
		/// </summary>
		/// <param name="gameTime">Game Time</param>
		/// <param name="input">Input state</param>
		public override void HandleInput(GameTime gameTime, InputState input)
		{
			PlayerIndex p;
			// Back opens the menu, but gestures in this same call are still processed.
			if (input.IsNewButtonPress (Buttons.Back,
										this.ControllingPlayer,
										out p))
			{
				Solitaire.ShowMenu(ScreenManager);
			}

			try
			{
				foreach (GestureSample gs in input.Gestures)
				{
					if (gs.GestureType == GestureType.Tap)
					{
						// A tap ends any drag in progress, then takes the tapped piece only if it
						// lies in the boneyard and the game is not over.
						_draggingPiece = null;

						Domino domino = GetDominoAt(gs.Position);
						if (domino != null && !game.IsOver && domino.IsInBoneyard)
						{
							game.Took(domino);
						}
					}

					else if (gs.GestureType == GestureType.FreeDrag)
					{
						if (!game.IsOver)
						{
							// While no piece is held, every sample retries the hit test at its own
							// position, so a drag that starts on empty space can pick up a piece
							// it passes over.
							if (_draggingPiece == null)
							{
								_draggingPiece = GetDominoAt(gs.Position);
								if (_draggingPiece != null)
								{
									_draggingPieceOriginalPosition = _draggingPiece.Position;
								}
							}

							if (_draggingPiece != null)
							{
								_draggingPiece.Position += gs.Delta;
							}
						}
					}
					else if (gs.GestureType == GestureType.DragComplete)
					{
						if (!game.IsOver)
						{
							Domino piece = _draggingPiece;

							bool moveMade = false;
							if (piece != null)
							{
								// Any overlap with the user board counts as a drop on it.
								Rectangle draggingRectangle = new Rectangle((int)piece.Position.X, (int)piece.Position.Y, piece.Width, piece.Height);
								bool inUserBoard = userBoardBounds.Intersects(draggingRectangle);
								// Boneyard piece on the board is taken; boneyard piece elsewhere
								// is refused. A hand piece off the board is shot, and a hand piece
								// on the board is reordered.
								if (piece.IsInBoneyard)
								{
									if (inUserBoard)
									{
										moveMade = game.Took(piece);
									}
								}
								else if (!inUserBoard)
								{
									// The side comes from the piece center: with a viewport 800
									// wide, a piece at X 350 and 40 wide has its center at 370,
									// which is under 400, so toLeft is true.
									var toLeft = piece.Position.X + (piece.Width / 2) <
													this.ScreenManager.GraphicsDevice.Viewport.Width / 2;

									moveMade = game.Shot(piece, toLeft);
								}
								else
								{
									//Reordering
									moveMade = UserBoardAllowReorder(piece, draggingRectangle);
								}

								// A refused move puts the piece back where the drag began; an
								// accepted one is repositioned by the game event handlers.
								if (!moveMade)
								{
									piece.Position = _draggingPieceOriginalPosition;
								}

								_draggingPiece = null;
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
		/// Moves the piece to the slot of the first other hand domino its drop rectangle overlaps.
		/// It returns false when the piece is not in the hand or overlaps nothing.
		/// </summary>
		bool UserBoardAllowReorder(Domino piece, Rectangle draggingRectangle)
		{
			int origIdx = game.PlayerDominoes.IndexOf(piece);
			if (origIdx != -1)
			{
				for (int i = 0; i < game.PlayerDominoes.Count; i++)
				{
					if (i != origIdx)
					{
						Domino d = game.PlayerDominoes[i];

						if (d.Bounds.Intersects(draggingRectangle) && d != piece)
						{
							// Removing origIdx shifts later items left, so the index drops by one.
							// With [a,b,c,d,e], dropping b on d gives i 2 and [a,c,b,d,e]. The
							// piece always lands just before its target.
							if (origIdx < i)
							{
								i--;
							}

							game.PlayerDominoes.RemoveAt(origIdx);
							game.PlayerDominoes.Insert(i, piece);

							UpdateUserBoardPositions();

							return true;
						}
					}
				}
			}

			return false;
		}

		void InitializeDominoes()
		{
			//Initialize
			int width = game.Dominoes[0].Width;
			// Lays out the first 28 boneyard entries, which must exist, in two rows of 14, each
			// spaced width+5 and centered in 800. For width 40 the margin is (800-630)/2 = 85. The
			// second row sits height+10 lower.
			int sideMargin = (800 - (14 * (width + 5))) / 2;
			int left = sideMargin;
			int top = game.Dominoes[0].Height;

			for (int i = 0; i < 28; i++)
			{
				game.Dominoes[i].Position = new Vector2(left, top);
				left += width + 5;

				if (i % 14 == 13)
				{
					left = sideMargin;
					top += game.Dominoes[0].Height + 10;
				}


			}
		}

		/// <summary>
		/// Load the content
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();

			// A new game is created on each load, and its events are wired before any piece is
			// placed.
			game = new SolitaireGame(ScreenManager);
			_board = new Board(this.game);

			game.GameStarted += new EventHandler(OnGameStarted);
			game.UserTookDomino += new EventHandler(OnUserTookDomino);
			game.UserPlacedDomino += new EventHandler(OnUserPlacedDomino);

			this.userBoard = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/UserBoard");
			this.userBoardBounds = new Rectangle(this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - userBoard.Width / 2,
				this.ScreenManager.GraphicsDevice.Viewport.Height - this.userBoard.Height - 10,
				this.userBoard.Width,
				this.userBoard.Height);

			this._ticker = ScreenManager.Game.Content.Load<Texture2D>("Textures/Ticker");
			// The ticker text is right-aligned to x 100 and 200 by UpdateUserCount and Update.
			this._dominoesLeftBoxPos = new Vector2(40, 400);
			this._secondsBoxPos = new Vector2(140, 400);

			InitializeDominoes();
			UpdateInstructions();
		}

		private void OnGameStarted(object sender, EventArgs e)
		{
			// Zeroing both fields makes the next Update set the timer base to the current
			// TotalGameTime.
			ScreenManager.Game.ResetElapsedTime();
			_intialTotalSeconds = 0;
			_seconds = 0;
		}

		private void OnUserPlacedDomino(object sender, EventArgs e)
		{
			AudioManager.PlaySound("Shot");

			// After a placement the count, the board layout and the hand are refreshed, so the
			// hand closes the gap the placed piece left.
			UpdateUserCount();
			_board.UpdatePositions();
			UpdateUserBoardPositions();
		}

		private void UpdateUserCount()
		{
			// The right edge of the text stays at x 100: text 30 pixels wide is drawn at x 70.
			this._dominoesLeftText = (28 - game.Board.Count).ToString();
			this._dominoesLeftTextPos = new Vector2(100 - this.ScreenManager.TitleFont.MeasureString(_dominoesLeftText).X, 404);
		}

		private void OnUserTookDomino(object sender, EventArgs e)
		{
			AudioManager.PlaySound("Shot");
			UpdateUserBoardPositions();
			// Before the start, each take fills the hand and changes the instructions; after it,
			// the boneyard may need a new layout.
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
		/// Update the game state
		/// </summary>
		/// <param name="gameTime">Game Time</param>
		/// <param name="otherScreenHasFocus">Whether we have focus</param>
		/// <param name="coveredByOtherScreen">Is this screen covered</param>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			this._showInstructions = false;

			if (!game.Started)
			{
				// Seconds is the 0 to 59 component, so the text blinks: it shows at 13 s and hides
				// at 14 s.
				this._showInstructions = gameTime.TotalGameTime.Seconds % 2 == 1;
			}
			else if (game.IsOver)
			{
				if (!_showingOver)
				{
					ShowGameOver();
				}
			}
			else
			{
				// Sets the timer base so counting resumes from _seconds. Restoring 120 seconds at
				// TotalSeconds 30 gives a base of -90, so the next reading is 120.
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
				// The text and its measured position are rebuilt only when the whole second
				// changes, not every frame.
				if (this._seconds != newSeconds)
				{
					this._seconds = newSeconds;
					this._secondsText = _seconds.ToString();
					this._secondsTextPos = new Vector2(200 - this.ScreenManager.TitleFont.MeasureString(_secondsText).X, 404);
				}
			}

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		/// <summary>
		/// Show game over screen
		/// </summary>
		private void ShowGameOver()
		{
			_showingOver = true;
			string title;
			string message = string.Format(Resources.GameOverTotalTime, this._seconds);

			if (game.Lost)
			{
				title = Resources.GameOver;
				// A loss adds the board count to the message; a win only shows the time.
				message += "\n\n" + string.Format(Resources.GameOvertTotalDominoesPlayed, game.Board.Count);
			}
			else
			{
				title = Resources.Congratulations;
			}

			// Passes true so that Play Again starts a new solitaire game.
			this.ScreenManager.AddScreen(new GameOverScreen(title, message, true), null);
		}

		/// <summary>
		/// Update the domino positions
		/// </summary>
		protected void UpdateDominoPositions()
		{
			// With an empty boneyard there is nothing to lay out, and Dominoes[0] is never read.
			if (game.Dominoes.Count == 0)
			{
				return;
			}

			var dominoAreaStart = this.userBoardBounds.X + this.userBoard.Width + 20;

			// For 14 pieces: 2 rows, acrossCount 1+14/2 = 8, and the spacing is the smaller of
			// free width divided by 8 and width+2. Rows overlap, stepping Height-40 apart.
			int rows = 1 + game.Dominoes.Count / 10;
			if (rows != this._dominoRows)
			{
				int acrossCount = 1 + game.Dominoes.Count / rows;

				int across = (this.ScreenManager.GraphicsDevice.Viewport.Width - dominoAreaStart - 25) / acrossCount;
				across = Math.Min(across, this.game.Dominoes[0].Width + 2);

				// Earlier rows are raised by (rows-1) steps, so the last row always starts at
				// userBoardBounds.Y+10.
				int top = 10 + this.userBoardBounds.Y - ((rows - 1) * (this.game.Dominoes[0].Height - 40));
				int left = dominoAreaStart;

				for (int i = 0; i < game.Dominoes.Count; i++)
				{
					game.Dominoes[i].Position = new Vector2(left, top);
					left += across;
					if (i % acrossCount == acrossCount - 1)
					{
						top += game.Dominoes[0].Height - 40;
						left = dominoAreaStart;
					}
				}

				_dominoRows = rows;
			}
		}

		/// <summary>
		/// Update positions of the user's dominoes
		/// </summary>
		private void UpdateUserBoardPositions()
		{
			// The hand starts 12 pixels inside the board and 10 pixels below its top, and each
			// piece follows the last by width+6.
			int left = 12 + this.userBoardBounds.X;

			for (int i = 0; i < game.PlayerDominoes.Count; i++)
			{
				Domino d = game.PlayerDominoes[i];
				d.Position = new Vector2(left, userBoardBounds.Y + 10);

				left += d.Width + 6;
			}
		}

		/// <summary>
		/// Get the game state
		/// </summary>
		/// <returns>State</returns>
		internal object GetState()
		{
			// Index 0 holds the game state and index 1 the seconds as a long; SetState casts by
			// the same positions, so the order must match.
			object[] state = new object[2];
			state[0] = game.GetState();
			state[1] = _seconds;
			return state;
		}

		/// <summary>
		/// Set the game state
		/// </summary>
		/// <param name="data">Game state</param>
		internal void SetState(object data)
		{
			// Zeroing _intialTotalSeconds makes the next Update rebase the timer on the restored
			// seconds.
			object[] state = (object[])data;
			game.SetState(state[0]);
			_seconds = (long)state[1];
			// Forces Update to rebase the timer on the restored seconds. Update rebuilds the text
			// only when the seconds change, so the restored value is shown from here.
			_intialTotalSeconds = 0;
			this._secondsText = _seconds.ToString();
			this._secondsTextPos = new Vector2(200 - this.ScreenManager.TitleFont.MeasureString(_secondsText).X, 404);
			UpdateUserCount();
			UpdateInstructions();
		}
	}

	/// <summary>
	/// Dialog with a message and Play Again and Exit buttons; _solitaire chooses which kind of new
	/// game Again starts.
	/// </summary>
	class GameOverScreen : DialogScreen
	{
		Texture2D _texture;
		Vector2 _againVector;
		Vector2 _exitVector;
		String _message;
		Vector2 _messagePos;
		bool _solitaire;

		public GameOverScreen(string title, string message, bool solitaire)
			: base(title)
		{
			_solitaire = solitaire;
			this.EnabledGestures = GestureType.Tap;
			this._message = message;
		}

		public override void LoadContent()
		{
			base.LoadContent();
			_texture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Backgrounds/ButtonBackground");
		}

		public override void HandleInput(GameTime gameTime, InputState input)
		{
			PlayerIndex p;
			if (input.IsNewButtonPress(Buttons.Back,
										this.ControllingPlayer,
										out p))
			{
				OnClose();
			}

			foreach (GestureSample gs in input.Gestures)
			{
				if (gs.GestureType == GestureType.Tap)
				{
					// Button rectangles come from the texture size at positions set in Update,
					// tested in order: again, exit, then close.
					Point realTouch = new Point((int)gs.Position.X, (int)gs.Position.Y);
					Rectangle againRect = new Rectangle((int)this._againVector.X, (int)this._againVector.Y, this._texture.Width, this._texture.Height);
					if (againRect.Contains(realTouch))
					{
						AudioManager.PlaySound("MenuSmall");
						OnAgain();
					}
					else if (new Rectangle((int)this._exitVector.X,
										  (int)this._exitVector.Y,
										  this._texture.Width, this._texture.Height).Contains(realTouch))
					{
						AudioManager.PlaySound("MenuSmall");
						OnExit();
					}
					else if (GetCloseButtonBounds().Contains(realTouch))
					{
						OnClose();
					}
				}
			}
		}

		private void OnExit()
		{
			Solitaire.Exit(this.ScreenManager);
		}
		private void OnAgain()
		{
			if (_solitaire)
			{
				Solitaire.StartNew(this.ScreenManager);
			}
			else
			{
				Solitaire.StartNewDomino(this.ScreenManager);
			}
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// Button and message positions are recomputed on every Update, centered horizontally.
			this._againVector = new Vector2
			(
				(this.ScreenManager.GraphicsDevice.Viewport.Width / 2) - (this._texture.Width / 2),
				310
			);

			this._exitVector = new Vector2
			(
				this._againVector.X,
				370
			);

			this._messagePos = new Vector2(this._againVector.X, 120);
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// _againVector stays zero until the first Update, so nothing extra is drawn before the
			// positions are known.
			if (this._againVector.X != 0)
			{
				this.ScreenManager.SpriteBatch.Begin();
				this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.TitleFont, _message, _messagePos, Color.White);
				this.ScreenManager.SpriteBatch.Draw(this._texture, this._againVector, Color.White);
				this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.Font, Resources.PlayAgain,
					new Vector2(this._againVector.X + 40, this._againVector.Y + 10),
					Color.Black);

				this.ScreenManager.SpriteBatch.Draw(this._texture, this._exitVector, Color.White);
				this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.Font, Resources.Exit,
					new Vector2(this._exitVector.X + 40, this._exitVector.Y + 10),
					Color.Black);

				this.ScreenManager.SpriteBatch.End();

			}
		}
	}
}
