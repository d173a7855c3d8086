using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using CarlosAg.Common;

namespace DSolitaire.Screens
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// tap an entry to select it, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        const int menuEntryPadding = 35;

        string menuTitle;
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry = 0;
        MenuEntry _pressedEntry;
        double _secondsPressed;

        #endregion

        #region Properties


        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }


        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            EnabledGestures = GestureType.Tap;
            this.menuTitle = menuTitle;
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);
        }


        #endregion


        #region Handle Input


        /// <summary>
        /// Responds to user input, marking the tapped entry as pressed
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // For input tests we pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnCancel, so it can tell which player triggered it.
            PlayerIndex playerIndex;

            // Cancel when the Back button is pressed.
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
           

            // The loop does not break, so if bounds overlap the last matching entry wins. The tap
            // only marks the entry; selection runs later in Update.
            foreach (GestureSample gesture in input.Gestures)
            {
                if (gesture.GestureType == GestureType.Tap)
                {
                    Point point = Helper.ToPoint(gesture.Position);

                    for (int i = 0; i < menuEntries.Count; i++)
                    {
                        MenuEntry entry = menuEntries[i];
                        if (GetMenuEntryHitBounds(entry).Contains(point))
                        {
                            _pressedEntry = entry;
                            _secondsPressed = gameTime.TotalGameTime.TotalSeconds;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Virtual, so subclasses can use a hit area that differs from the drawn bounds.
        /// </summary>
        protected virtual Rectangle GetMenuEntryHitBounds(MenuEntry entry)
        {
            return entry.Bounds;
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(MenuEntry entry, PlayerIndex playerIndex)
        {
            entry.OnSelectEntry(playerIndex);
        }

        #region Update and Draw


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }

            // Time never runs backwards, so the difference is zero or more and selection fires on
            // the first Update after the tap. Until then Draw shows the entry as pressed.
            if (_pressedEntry != null)
            {
                if (gameTime.TotalGameTime.TotalSeconds - _secondsPressed >= 0)
                {
                    MenuEntry entry = _pressedEntry;
                    // Cleared before the handler runs, so a handler that adds or exits screens
                    // cannot fire the same entry again.
                    _pressedEntry = null;
                    DSolitaire.AudioManager.PlaySound("MenuSmall");
                    // Always reports PlayerIndex.One, whichever player tapped.
                    OnSelectEntry(entry, PlayerIndex.One);
                }
            }
        }

        /// <summary>
        /// Reads menuEntries[0], so there must be at least one entry. Example: window height 480,
        /// three entries 50 high, start Y = 240 - (50 + 3 * 70) = -20.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            // make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // start above the vertical center; each X value is generated per entry
            Vector2 position = new Vector2(0f, this.ScreenManager.Game.Window.ClientBounds.Height / 2 - (menuEntries[0].GetHeight(this) + menuEntries.Count * 70));

            // update each menu entry's location in turn
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // each entry is to be centered horizontally
                position.X = this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - menuEntry.GetWidth(this) / 2;


                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                menuEntry.Position = position;

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this) + 70;
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;


            spriteBatch.Begin();

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                // The pressed entry skips its own Draw. It is drawn twice, 6 px right and down,
                // first white and then light gray.
                if(menuEntry == _pressedEntry)
                {
                    spriteBatch.Draw(menuEntry.ButtonTexture, new Vector2((int)menuEntry.Position.X + 6, (int)menuEntry.Position.Y + 6), Color.White);
                    spriteBatch.Draw(menuEntry.ButtonTexture, new Vector2((int)menuEntry.Position.X + 6, (int)menuEntry.Position.Y + 6), Color.LightGray);
                }
                else
                    menuEntry.Draw(this, isSelected, gameTime);
            }

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);


            // The title is centred on the viewport at a fixed Y of 375 and rises up to 100 px
            // during a transition. An empty title draws nothing.
            Vector2 titlePosition = new Vector2(graphics.Viewport.Width / 2, 375);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            // Fades with TransitionAlpha, so it disappears along with the screen.
            Color titleColor = new Color(192, 192, 192) * TransitionAlpha;
            float titleScale = 1.25f;

            titlePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                   titleOrigin, titleScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }


        #endregion
    }
}
