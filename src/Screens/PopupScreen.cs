using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace DSolitaire.Screens
{
    class PopupScreen : GameScreen
    {
        Vector2 position;

        string backgroundName;
        Texture2D background;

        public PopupScreen(string backgroundName)
        {
            // As a popup, this screen never marks the screens below it as covered.
            IsPopup = true;

            // The popup appears instantly and fades out over half a second.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            this.backgroundName = backgroundName;

            // AddScreen applies this gesture set to the touch panel when the popup becomes
            // topmost.
            EnabledGestures = GestureType.Tap;
        }

        protected Vector2 Position { get { return position; } }

        protected Texture2D Texture { get { return background; } }

        protected virtual void OnClose()
        {
            // The screen is removed at once, without a transition off.
            ScreenManager.RemoveScreen(this);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            spriteBatch.Draw(background, position, Color.White * TransitionAlpha);
            spriteBatch.End();
        }

        /// <summary>
        /// Responds to user input, closing the popup on back or tap.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index.
            // Close the popup when the back button is pressed
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
                OnClose();

            // A tap anywhere on the screen closes the popup.
            foreach (var gesture in input.Gestures)
            {
                // We want to fire events when someone taps each screen
                if (gesture.GestureType == GestureType.Tap)
                    OnClose();
            }

            base.HandleInput(gameTime, input);
        }

        /// <summary>
        /// Load Content
        /// </summary>
        public override void LoadContent()
        {
            background = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/" + backgroundName);
        }

        /// <summary>
        /// Allow for Updating the Logic in the Popup Screen
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The popup is re-centred every frame using integer division. An 800x480 viewport with
            // a 680x400 background gives (60, 40). LoadContent must run before the first Update.
            position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - background.Width / 2,
                                                        (ScreenManager.GraphicsDevice.Viewport.Height / 2 - background.Height / 2));
            // Passing false means another screen on top never makes this popup transition off.
            base.Update(gameTime, otherScreenHasFocus, false);
        }
    }
}
