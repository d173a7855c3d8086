/*
 * A checkbox drawn as a box texture, a mark texture while checked, and a text label to its right.
 * The constructor loads the textures, and setting Position derives the mark and label positions
 * from them. Font must be set and Position assigned before Draw. Checked raises CheckedChanged and
 * plays a menu sound, but only on a real change and only when a handler is attached.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CarlosAg.Common
{
    class CheckBox
    {
        #region Fields
        Texture2D _checkBoxTexture;
        Texture2D _markTexture;

        Vector2 _position;
        Vector2 _markPos;
        Vector2 _textPos;

        bool _checked;
        #endregion

        #region EventHandlers

        public event EventHandler CheckedChanged;

        #endregion

        #region Properties

        public string Text { get; set; }
       
        public bool Checked
        {
            get { return _checked; }
            set { 
                // Setting the same value again does nothing, which stops handlers that reassign
                // Checked from recursing without end.
                if(_checked!= value)
                { 
                _checked = value;

                
                if (CheckedChanged!= null)
                {
                    DSolitaire.AudioManager.PlaySound("MenuSmall");
                    CheckedChanged(this, EventArgs.Empty);
                }
            }
            }
        }

        public SpriteFont Font { get; set; }

        #endregion

        public CheckBox(Game game)
        {
            _markTexture = game.Content.Load<Texture2D>("Textures/Mark");
            _checkBoxTexture = game.Content.Load<Texture2D>("Textures/CheckBox");
        }


        internal void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_checkBoxTexture, _position, Color.White);
            if (_checked)
                spriteBatch.Draw(_markTexture, _markPos, Color.White);

            spriteBatch.DrawString(Font, Text, _textPos, Color.White);
        }

        public Rectangle Bounds
        {
            // The hit area reaches 10 pixels left of and above the box, is a fixed 600 pixels
            // wide, and is 20 pixels taller than the mark texture.
            get { return new Rectangle((int)_position.X - 10, (int)_position.Y - 10, 600, _markTexture.Height + 20); }
        }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value;
            // The mark is drawn 10 pixels up and left of the box so it overhangs it.
            _markPos = new Vector2(value.X - 10, _position.Y - 10);
            // The label starts 40 pixels past the box's right edge and 5 pixels lower.
            _textPos = new Vector2(value.X +_checkBoxTexture.Width + 40, _position.Y + 5);
            }
        }

        
    }
}
