using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CarlosAg.Common
{
    internal static class Helper
    {
        /// <summary>
        /// Hit test against the texture's unscaled size placed at position; fractional coordinates
        /// are cut toward zero.
        /// </summary>
        internal static bool Contains(this Texture2D texture, Vector2 position, Vector2 point) {
            return GetRectangle(texture, position).Contains(ToPoint(point));
        }
        internal static Rectangle GetRectangle(this Texture2D texture, Vector2 position)
        {
            return new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height);
        }
        internal static Point ToPoint(this Vector2 vector) {
            return new Point((int)vector.X, (int)vector.Y);
        }
        /// <summary>
        /// Gets a vector that will position text centered at the middle of
        /// the specified Rectangle
        /// </summary>
        /// <param name="bounds">The rectangle in which you would like to draw text</param>
        /// <param name="text">The text that will be centered</param>
        internal static Vector2 GetCenteredLocation(this SpriteFont font, Rectangle bounds, string text)
        {
            Vector2 size = font.MeasureString(text);
            return new Vector2(bounds.X + (bounds.Width - size.X) / 2, bounds.Y + (bounds.Height - size.Y) / 2);
        }

    }
}
