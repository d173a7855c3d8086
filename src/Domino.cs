/*
 * Holds one domino's two numbers and its display state, and draws it with SpriteBatch. The piece's
 * face comes from a 7-column texture atlas, and its back is used for pieces in the pool or from
 * the opponent. Both textures are static and shared by every domino. The piece size comes from the
 * back texture. GetState flattens a piece into nine boxed values, and CreateFromState rebuilds it
 * in the same order before recomputing the atlas rectangle.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DSolitaire
{
    [System.Diagnostics.DebuggerDisplay("{Number1} , {Number2}")]
    class Domino
    {
        /// <summary>
        /// The pieces built by the game keep Number1 &lt;= Number2, which the atlas index in
        /// UpdateTextureRectangle depends on.
        /// </summary>
        internal byte Number1;
        internal byte Number2;

        public const float Degrees0 = 0f;
        /// <summary>
        /// Angles are in radians; Draw compares Angle to these exact values to shift the drawing
        /// origin.
        /// </summary>
        public const float Degrees90 = MathHelper.PiOver2;
        public const float Degrees180 = MathHelper.Pi;
        public const float Degrees270 = MathHelper.PiOver2 * 3;

        /// <summary>
        /// Loaded by the first domino constructed and shared by every domino afterwards; its size
        /// fixes every piece's Width and Height and the atlas cell size.
        /// </summary>
        private static Texture2D Background;
        private static Texture2D _dominoes;

        private Vector2 _position;

        private Rectangle textureRect;
        private BaseDominoGame _theGame;

        /// <summary>
        /// Shared by the public constructor and CreateFromState; it sets no numbers, so the callers
        /// must fill them and compute the texture rectangle.
        /// </summary>
        private Domino(BaseDominoGame theGame)
        {
            _theGame = theGame;
            if (Background == null)
                Background = theGame.ScreenManager.Game.Content.Load<Texture2D>(@"Textures/DominoBack");            
            _position = Vector2.Zero;
        }

        public Domino(BaseDominoGame theGame, byte number1, byte number2)
            : this(theGame)
        {
            Number1 = number1;
            Number2 = number2;
            IsInBoneyard = true;
            UpdateTextureRectangle();
        }

        public float Angle { get; set; }

        public Rectangle Bounds
        {
            get
            {
                // Uses the orientation-aware sizes, so a horizontal piece reports its long side
                // along X.
                return new Rectangle((int)Position.X, (int)Position.Y, HorizontalSize, VerticalSize);
            }
        }

        private Texture2D Dominoes
        {
            get
            {
                // Loaded on first draw of a face-up piece rather than in the constructor.
                if (_dominoes == null)
                {
                    _dominoes = _theGame.ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Dominoes");
                }
                return _dominoes;
            }
        }

        public int Height
        {
            get
            {
                return Background.Height;
            }
        }

        /// <summary>
        /// When horizontal, the long side (Height) lies along X; VerticalSize returns the opposite
        /// size.
        /// </summary>
        public int HorizontalSize
        {
            get
            {
                if (IsHorizontal)
                {
                    return Height;
                }
                else
                {
                    return Width;
                }
            }
        }

        public bool IsHorizontal { get; set; }

        public bool IsInBoneyard { get; set; }

        public bool IsFromOponent { get; set; }

        public bool IsInverted { get; set; }

        internal bool IsMule
        {
            get
            {
                return Number1 == Number2;
            }
        }

        public Vector2 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        public int VerticalSize
        {
            get
            {
                if (IsHorizontal)
                {
                    return Width;
                }
                else
                {
                    return Height;
                }
            }
        }

        public int Width
        {
            get
            {
                return Background.Width;
            }
        }

        /// <summary>
        /// Draws the atlas cell for a face-up piece, or the whole back texture (null source
        /// rectangle) for a piece in the pool or from the opponent.
        /// </summary>
        internal void Draw(SpriteBatch spriteBatch)
        {
            Texture2D tempDominoes;
            Rectangle? tempTextureRect;
            if (!IsInBoneyard && !IsFromOponent)
            {
                tempDominoes = Dominoes;
                tempTextureRect = textureRect;
            }
            else
            {
                tempTextureRect = null;
                tempDominoes = Background;
            }

            // SpriteBatch rotates about the top-left origin, which swings the sprite out of its
            // box. For 90 degrees the sprite extends left, so adding Height to X puts it back at
            // Position. 180 needs both offsets and 270 moves it down by Width. Any other angle
            // gets no offset.
            Vector2 tempPosition = Position;
            if (Angle == Degrees90)
            {
                tempPosition.X += Height;
            }
            else if (Angle == Degrees180)
            {
                tempPosition.X += Width;
                tempPosition.Y += Height;
            }
            else if (Angle == Degrees270)
            {
                tempPosition.Y += Width;
            }

            spriteBatch.Draw(
                tempDominoes,
                tempPosition,
                tempTextureRect,
                Color.White,
                Angle,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                0);
        }

        /// <summary>
        /// Maps a pair to its position in the ordered set. For (2,4) the index is 2+4+9=15, which
        /// gives row 2 and column 1. Any Number1 of 6 or more gives 27, the double six.
        /// </summary>
        private void UpdateTextureRectangle()
        {
            int index;
            switch (this.Number1)
            {
                case 0:
                    {
                        index = this.Number2;
                        break;
                    }
                case 1:
                    {
                        index = this.Number1 + this.Number2 + 5;
                        break;
                    }
                case 2:
                    {
                        index = this.Number1 + this.Number2 + 9;
                        break;
                    }
                case 3:
                    {
                        index = this.Number1 + this.Number2 + 12;
                        break;
                    }
                case 4:
                    {
                        index = this.Number1 + this.Number2 + 14;
                        break;
                    }
                case 5:
                    {
                        index = this.Number1 + this.Number2 + 15;
                        break;
                    }
                default:
                    {
                        index = 27;
                        break;
                    }
            }

            int row = index / 7;
            int column = index % 7;
            // Atlas cells are the same size as the back texture, so the cell's offset is its
            // column and row times that size.
            textureRect = new Rectangle(column * Background.Width, row * Background.Height, Width, Height);
        }

        /// <summary>
        /// Produces one nine-value array per piece, in list order.
        /// </summary>
        internal static object[] GetState(List<Domino> dominoes)
        {
            var dominoList = new object[dominoes.Count];
            for (int iDomino = 0; iDomino < dominoes.Count; iDomino++)
            {
                var domino = dominoes[iDomino];
                dominoList[iDomino] = domino.GetState();
            }
            return dominoList;
        }

        /// <summary>
        /// The values are boxed as byte, bool and float; CreateFromState unboxes these exact types,
        /// so any other type in saved data fails the cast.
        /// </summary>
        private object[] GetState()
        {
            object[] data = new object[9];
            data[0] = Number1;
            data[1] = Number2;
            data[2] = IsInBoneyard;
            data[3] = _position.X;
            data[4] = _position.Y;
            data[5] = IsFromOponent;
            data[6] = IsInverted;
            data[7] = IsHorizontal;
            data[8] = Angle;
            return data;
        }

        internal static List<Domino> CreateListFromState(BaseDominoGame theGame, object data)
        {
            var dominoData = (object[])data;
            var dominoList = new List<Domino>(dominoData.Length);
            foreach (var item in dominoData)
            {
                dominoList.Add(CreateFromState(theGame, item));
            }
            return dominoList;
        }

        /// <summary>
        /// Reads the indices written by GetState and restores the position from the two saved
        /// floats.
        /// </summary>
        private static Domino CreateFromState(BaseDominoGame theGame, object data)
        {
            var dominoData = (object[])data;
            var domino = new Domino(theGame);
            domino.Number1 = (byte)dominoData[0];
            domino.Number2 = (byte)dominoData[1];
            domino.IsInBoneyard = (bool)dominoData[2];
            domino.Position = new Vector2((float)dominoData[3], (float)dominoData[4]);
            domino.IsFromOponent = (bool)dominoData[5];
            domino.IsInverted = (bool)dominoData[6];
            domino.IsHorizontal = (bool)dominoData[7];
            domino.Angle = (float)dominoData[8];
            // The atlas rectangle is not saved, so it is rebuilt from the restored numbers.
            domino.UpdateTextureRectangle();
            return domino;
        }
    }
}
