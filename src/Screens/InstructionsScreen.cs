/*
 * Shows a help dialog with three tabs. The Domino and Solitaire tabs draw a block of text from
 * resources, and the About tab shows an image and fixed captions. The selected tab is held in
 * _index (0, 1 or 2): taps in HandleInput change it, and LoadInstructions refreshes the text for
 * the two text tabs. Update lays out the tab row from the dialog's ContentPosition each frame, and
 * Draw places the content background and page directly beneath that row. LoadContent must load the
 * tab texture before Update runs, since the layout uses its width.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using CarlosAg.Common;

namespace DSolitaire.Screens
{
    class InstructionsScreen : DialogScreen
    {
        string _instructions;
        Texture2D _texture;
        Texture2D _mainImage;
        /// <summary>
        /// 0 is Domino, 1 Solitaire and 2 About. A byte defaults to 0, so the dialog opens on the
        /// Domino tab.
        /// </summary>
        byte _index;
        Texture2D _tabTexture;
        Vector2 _dominoTabPos;
        Vector2 _solitaireTabPos;
        Vector2 _aboutTabPos;

        public InstructionsScreen() : 
            base(Resources.Instructions)
        {
            LoadInstructions();
        }

        void LoadInstructions()
        {
            // For index 2 the text is left as it was, since the About page never draws it.
            if (_index == 0) _instructions = Resources.HelpDominoInstructions;
            else if (_index == 1) _instructions = Resources.HelpInstructions;
        }

        public override void Draw(GameTime gameTime)
        {
 	         // The base dialog is drawn first, so everything below is drawn over it in a separate
 	         // sprite batch.
 	         base.Draw(gameTime);

            ScreenManager.SpriteBatch.Begin();

            // The content area starts just below the tab row, at the tab Y plus the tab texture's
            // height.
            Vector2 contentPos = new Vector2(_dominoTabPos.X, _dominoTabPos.Y + _tabTexture.Height);
            ScreenManager.SpriteBatch.Draw(_texture, contentPos, Color.White);

            
            // Tabs are drawn after the background, and only the tab matching _index gets the white
            // tint.
            RenderTab(_dominoTabPos, _index == 0, Resources.DominoTitle);
            RenderTab(_solitaireTabPos, _index == 1, Resources.SolitaireTitle);
            RenderTab(_aboutTabPos, _index == 2, Resources.About);

            if (_index == 2)
            {
                contentPos = new Vector2(_dominoTabPos.X + 20, contentPos.Y + 20);
                ScreenManager.SpriteBatch.Draw(_mainImage, contentPos, Color.White);
                contentPos = new Vector2(contentPos.X + _mainImage.Width + 15, contentPos.Y + 10);

                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "Domino Solitaire", contentPos, Color.White);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.TitleFont, "v2.0.0.0", new Vector2(contentPos.X, contentPos.Y + 50), Color.White);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.TitleFont, "http://www.gamestudio.example/", new Vector2(contentPos.X, contentPos.Y + 80), Color.White);

                string texto = Resources.Dedicated;
                // Right-aligned: the left edge is the content's right edge (ContentPosition.X plus
                // the background width) minus the text width and a 20 px margin.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.TitleFont, texto, new Vector2(ContentPosition.X + _texture.Width - ScreenManager.TitleFont.MeasureString(texto).X - 20, contentPos.Y + 230), Color.White);
            }
            else
            {
                // Text tabs print the instructions 10 px inside the content area.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.TitleFont, _instructions, new Vector2(contentPos.X + 10, contentPos.Y + 10), Color.White);
            }

            ScreenManager.SpriteBatch.End();
        }

        private void RenderTab(Vector2 tabPos, bool isSelected, string text)
        {
            // Unselected tabs and their labels are tinted gray, and the selected one is white.
            Color color = Color.Gray;
            if (isSelected) color = Color.White;

            ScreenManager.SpriteBatch.Draw(_tabTexture, tabPos, color);

            // The label is centered within the rectangle that the tab texture covers at tabPos.
            Vector2 vect = Helper.GetCenteredLocation(
                ScreenManager.TitleFont,
                Helper.GetRectangle(_tabTexture, tabPos),
                text
            );

            ScreenManager.SpriteBatch.DrawString(ScreenManager.TitleFont, text, vect, color);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
 	         PlayerIndex playerIndex;

            // The Back button closes the dialog whichever tab is shown.
            if(input.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.Back, ControllingPlayer, out playerIndex))
            {
                OnClose();
            }

             foreach (GestureSample gesture in input.Gestures)
            {
                if (gesture.GestureType == GestureType.Tap)
                {
                    Point point = Helper.ToPoint(gesture.Position);

                    // Hits are tested in the order Domino, Solitaire, About, then the close
                    // button, and the first match wins. The close button is checked only when no
                    // tab was tapped.
                    Rectangle dominoRect = Helper.GetRectangle(_tabTexture, _dominoTabPos);
                    if (dominoRect.Contains(point))
                    {
                        _index = 0;
                        LoadInstructions();
                    }
                    else
                    {
                        Rectangle solitaireRect = Helper.GetRectangle(_tabTexture, _solitaireTabPos);
                        if (solitaireRect.Contains(point))
                        {
                            _index = 1;
                            LoadInstructions();
                        }
                        else
                        {
                            Rectangle aboutRect = Helper.GetRectangle(_tabTexture, _aboutTabPos);
                            if (aboutRect.Contains(point))
                            {
                                // The About tab needs no text, so LoadInstructions is not called.
                                _index = 2;
                            }
                            else
                            {
                                if (GetCloseButtonBounds().Contains(point))
                                    OnClose();
                            }
                        }
                    }
                }
            }
        }

        public override void LoadContent()
        {
            // Base content is loaded first. Update and Draw need the three textures loaded here.
            base.LoadContent();
            _texture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/Instructions");
            _tabTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/Tab");
            _mainImage = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/MainImage");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Positions are recomputed each frame so the tabs follow ContentPosition. The Domino
            // tab sits 10 px above it, and each next tab is one tab width to the right. For
            // example, with ContentPosition (50, 100) and a 150 px tab, the tabs start at X 50,
            // 200 and 350, all at Y 90.
            _dominoTabPos = new Vector2(ContentPosition.X, ContentPosition.Y - 10);
            _solitaireTabPos = new Vector2(_dominoTabPos.X+ _tabTexture.Width, _dominoTabPos.Y);
            _aboutTabPos = new Vector2(_solitaireTabPos.X + _tabTexture.Width, _dominoTabPos.Y);
        }
    }

}
