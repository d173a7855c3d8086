/*
 * Draws one background texture behind the other screens. LoadContent loads the name passed to the
 * constructor from Textures/Backgrounds. Draw tints the texture by TransitionAlpha, so it shows at
 * once and fades out over half a second when the screen goes off.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DSolitaire
{
    class BackgroundScreen : GameScreen
    {
        #region Fields

        Texture2D background;
        string backgroundName;

        #endregion

        public BackgroundScreen(string backgroundName)
        {
            
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            this.backgroundName = backgroundName;
        }

        public override void LoadContent()
        {
            background = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/" + backgroundName);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passing false instead of coveredByOtherScreen keeps the background from
            // transitioning off while other screens cover it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            spriteBatch.Draw(background, new Vector2(0,0), Color.White * TransitionAlpha);

            spriteBatch.End();
        }
    }
}
