using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CarlosAg.Common;

namespace DSolitaire.Screens
{
    /// <summary>
    /// One button of a MenuScreen: a texture with an optional text on it, raising Selected when
    /// the menu chooses it.
    /// </summary>
    class MenuEntry
    {
        public MenuEntry(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public Vector2 Position { get; set; }

        public Texture2D ButtonTexture { get; set; }

        /// <summary>
        /// The area the button covers on screen, the size of its texture.
        /// </summary>
        public Rectangle Bounds
        {
            get { return Helper.GetRectangle(ButtonTexture, Position); }
        }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws inside the batch that the menu screen has begun, fading with the screen.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            Color color = Color.White * screen.TransitionAlpha;

            spriteBatch.Draw(ButtonTexture, Position, color);
            spriteBatch.DrawString(screen.ScreenManager.Font, Text,
                Helper.GetCenteredLocation(screen.ScreenManager.Font, Bounds, Text), Color.Black * screen.TransitionAlpha);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            return ButtonTexture.Height;
        }

        public virtual int GetWidth(MenuScreen screen)
        {
            return ButtonTexture.Width;
        }
    }
}
