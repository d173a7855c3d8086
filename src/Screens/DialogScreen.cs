/*
 * A popup on the "Dialog" background that draws a title near its top-left corner and gives derived
 * screens a content origin and a close-button area, all measured from the popup's Position. Update
 * places the title each frame and Draw uses that place.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace DSolitaire.Screens
{
    class DialogScreen : PopupScreen
    {
        /// <summary>
        /// Where the title is drawn, apart from the base Position. It stays zero until the first
        /// Update.
        /// </summary>
        Vector2 _titlePosition;
        string _title;

        public DialogScreen(string title)
            : base("Dialog")
        {
            _title = title;
        }

        /// <summary>
        /// The close area is 90 by 65 pixels, on the popup's top edge, 590 pixels right of its left
        /// side; derived screens may override it.
        /// </summary>
        protected virtual Rectangle GetCloseButtonBounds()
        {
            return new Rectangle((int)Position.X + 590, (int)Position.Y, 90, 65);
        }

        public Vector2 ContentPosition
        {
            get { return new Vector2(Position.X + 16, Position.Y + 75); }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Before the first Update, X is still zero, so no title is drawn.
            if (_titlePosition.X != 0)
            {
                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, _title, _titlePosition, Color.White);
                ScreenManager.SpriteBatch.End();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // This runs after base.Update because the base re-centres Position on the viewport in
            // each Update.
            _titlePosition = new Vector2(Position.X + 30, Position.Y + 20);
        }
    }
}
