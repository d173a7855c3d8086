/*
 * Lays the chain of played dominoes out on screen as two arms that start at one point and turn in
 * a rectangular spiral. UpdatePositions picks a split index in game.Board. One walk places the
 * tiles before the split, going from the split towards index 0, and another places the rest
 * towards the end; both set each tile's IsHorizontal, Angle and Position. A walk heads one way
 * until a fixed pixel threshold is crossed and then turns. The split tile is remembered between
 * calls, and Draw paints the list from its middle outward.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DSolitaire
{
    /// <summary>
    /// Implements the logic used in the game and maintains the collection used
    /// to keep track of the game status 
    /// </summary>
    class Board
    {
        /// <summary>
        /// Pixel gap left between neighbouring tiles along a run.
        /// </summary>
        internal const int PaddingInBoard = 2;

        /// <summary>
        /// Owner of the Board list, and of the screen manager whose viewport sets the starting
        /// point.
        /// </summary>
        private BaseDominoGame game;

        /// <summary>
        /// Last tile of the left arm from the previous layout. Its index plus one becomes the next
        /// split, so tiles added at either end of the list extend their own arm instead of moving
        /// the split.
        /// </summary>
        private Domino _lastMidDomino;

        public Board(BaseDominoGame game)
        {
            this.game = game;
        }
        internal void Draw(SpriteBatch spriteBatch)
        {
            // Draw order sets overlap: with 5 dominoes mid is 3, so tiles are painted in the order
            // 2, 1, 0, 3, 4. This split is recomputed from the count, not taken from the
            // remembered split tile.
            int mid = (game.Board.Count + 1) / 2;
            for (int i = mid - 1; i >= 0; i--)
            {
                game.Board[i].Draw(spriteBatch);
            }
            for (int i = mid; i < game.Board.Count; i++)
            {
                game.Board[i].Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Walks board[mid-1] down to board[0] heading left, then down, right and up, turning near
        /// x 100, y 260, x 300 and y 200. Doubles are laid across the run and other tiles along it.
        /// Each case places the tile, advances x or y, and may change dir for the next tile,
        /// nudging x and y so the next run starts at the corner. Inside the switch, continue and
        /// break both just move on to the next tile, because the switch ends the loop body.
        /// </summary>
        private static void UpdateBoardPositionsLeft(List<Domino> board, int mid, int x, int y)
        {
            if (board.Count == 0)
                return;
            // Half a tile width, taken from the first domino and used for every tile, to offset
            // tiles that lie crossways to the run.
            int midHorizontal = board[0].Width / 2;
            Direction dir = Direction.Left;
            for (int i = mid - 1; i >= 0; i--)
            {
                Domino domino = board[i];
                
                int offset = 0;
                switch (dir)
                {
                    case Direction.Left:
                        offset = 0;
                        domino.IsHorizontal = !domino.IsMule;
                        // x moves before placing, so even the first tile sits one tile plus
                        // padding left of the start point, clear of the right arm's first tile.
                        x -= domino.HorizontalSize + PaddingInBoard;
                        if (!domino.IsHorizontal)
                        {
                            // Inverted tiles get an angle half a turn away from the others.
                            domino.Angle = domino.IsInverted ? MathHelper.Pi : 0;
                        }
                        else
                        {
                            // A flat tile is placed half a width lower than an upright one would
                            // be.
                            offset = midHorizontal;
                            domino.Angle = domino.IsInverted ? (MathHelper.PiOver2 * 3) : MathHelper.PiOver2;
                        }
                        domino.Position = new Vector2(x, y + offset);
                        // Keeps going left while x is above 100, and never turns at the last tile.
                        if (x > 100 || i <= 0)
                            break;
                        Domino next = board[i - 1];
                        // When a double comes next, the run may still continue left while x is
                        // above 70.
                        if (next.IsMule && x > 70)
                        {
                            continue;
                        }
                        dir = Direction.Down;
                        // For a non-double next tile while x is still above 75, the corner is
                        // formed here. x steps back one more tile width and y moves down half a
                        // width, or a whole width after a double; the downward run starts from
                        // there.
                        if (!next.IsMule && x > 75)
                        {
                            x -= domino.Width + PaddingInBoard;
                            y += midHorizontal;
                            if (domino.IsMule)
                            {
                                y += midHorizontal;
                            }
                            continue;
                        }
                        
                        // Otherwise the downward run starts directly below this tile.
                        y += domino.VerticalSize + PaddingInBoard + offset;
                        break;

                    case Direction.Down:
                        offset = 0;
                        // Going down, doubles lie flat and other tiles stand upright; a flat
                        // double is moved left by half a width.
                        domino.IsHorizontal = domino.IsMule;
                        if (!domino.IsHorizontal)
                        {
                            domino.Angle = domino.IsInverted ? MathHelper.Pi : 0;
                        }
                        else
                        {
                            offset = -midHorizontal;
                            domino.Angle = domino.IsInverted ? (MathHelper.PiOver2 * 3) : MathHelper.PiOver2;
                        }
                        domino.Position = new Vector2(x + offset, y);
                        y += domino.VerticalSize + PaddingInBoard;
                        // The turn to the right comes once y reaches 260, or 285 when a double is
                        // next.
                        if (y < 260 || i <= 0)
                            break;
                        Domino next2 = board[i - 1];
                        if (next2.IsMule && y < 285)
                        {
                            continue;
                        }

                        dir = Direction.Right;
                        // A non-double next tile with y no more than 290 starts the right run at
                        // the current x and y unchanged.
                        if (!next2.IsMule && y <= 290)
                        {
                            continue;
                        }
                        // Otherwise y goes back up a tile width and x moves past this tile, so the
                        // right run starts beside it.
                        y -= domino.Width;
                        x += domino.HorizontalSize + PaddingInBoard + offset;
                        break;
                    case Direction.Right:
                        offset = 0;
                        // Going right, tiles are mirrored against the left run: both flat and
                        // upright angles are half a turn from theirs, and upright doubles are
                        // lifted by half a width.
                        domino.IsHorizontal = !domino.IsMule;
                        if (!domino.IsHorizontal)
                        {
                            offset = -midHorizontal;
                            domino.Angle = domino.IsInverted ? 0 : MathHelper.Pi;
                        }
                        else
                        {
                            domino.Angle = domino.IsInverted ? MathHelper.PiOver2 : (MathHelper.PiOver2 * 3);
                        }
                        domino.Position = new Vector2(x, y + offset);
                        x += domino.HorizontalSize + PaddingInBoard;
                        // Keeps going right while x is below 300, and never turns at the last
                        // tile.
                        if (x < 300 || i <= 0)
                            break;
                        Domino next3 = board[i - 1];
                        // When a double comes next, the run may still continue right while x is up
                        // to 325.
                        if (next3.IsMule && x <= 325)
                        {
                            continue;
                        }
                        dir = Direction.Up;
                        // Upward tiles step up before being placed, so a non-double next tile
                        // first drops y by a tile width. Otherwise y takes the double's offset and
                        // x steps back a width.
                        if (!next3.IsMule && x <= 325)
                        {
                            y += domino.Width;
                        }
                        else
                        {
                            y += offset;
                            x -= domino.Width;
                        }
                        break;
                    case Direction.Up:
                        // Going up, doubles lie flat and other tiles stand, as on the downward
                        // run.
                        domino.IsHorizontal = domino.IsMule;
                        // Subtracting VerticalSize plus the padding moves up one tile and the gap.
                        y -= domino.VerticalSize + PaddingInBoard;
                        if (!domino.IsHorizontal)
                        {
                            domino.Angle = domino.IsInverted ? 0 : MathHelper.Pi;
                        }
                        else
                        {
                            offset = -midHorizontal;
                            domino.Angle = domino.IsInverted ? MathHelper.PiOver2 : (MathHelper.PiOver2 * 3);
                        }
                        domino.Position = new Vector2(x + offset, y);
                        // The upward run ends once y is below 200 and another tile follows, unless
                        // a double is next and y is still 185 or more. The arm then heads left
                        // again for another loop.
                        if (y < 200 && i > 0)
                        {
                            Domino next4 = board[i - 1];
                            if (!next4.IsMule || y < 185)
                            {

                                dir = Direction.Left;
                                if (!next4.IsMule && y >= 185)
                                {
                                    x += domino.Width;
                                    y -= domino.Width;
                                }
                                else
                                {
                                    y -= midHorizontal;
                                    x += offset;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Mirror of the left walk for board[mid] to the last tile. It heads right, down, left and
        /// up, turning near x 700, y 260, x 500 and y 200, with the same rules for doubles and
        /// corners.
        /// </summary>
        private static void UpdateBoardPositionsRight(List<Domino> board, int mid, int x, int y)
        {
            if (board.Count == 0)
                return;
            int midHorizontal = board[0].Width / 2;
            Direction dir = Direction.Right;
            for (int i = mid; i < board.Count; i++)
            {
                Domino domino = board[i];
              
                int offset = 0;
                switch (dir)
                {
                    case Direction.Right:
                        offset = 0;
                        domino.IsHorizontal = !domino.IsMule;
                        if (!domino.IsHorizontal)
                        {
                            domino.Angle = domino.IsInverted ? MathHelper.Pi : 0;
                        }
                        else
                        {
                            offset = midHorizontal;
                            domino.Angle = domino.IsInverted ? (MathHelper.PiOver2 * 3) : MathHelper.PiOver2;
                        }
                        domino.Position = new Vector2(x, y + offset);
                        // x advances after placing, so the first tile of this arm sits exactly at
                        // the start point.
                        x += domino.HorizontalSize + PaddingInBoard;
                        // Stays on the right run while x is at most 700; when a double is next, it
                        // may go on to x 730.
                        if (x <= 700 || i >= board.Count-1)
                            break;
                        Domino next = board[i + 1];
                        if (next.IsMule && x <= 730)
                        {
                            continue;
                        }
                        dir = Direction.Down;
                        // A non-double next tile below x 725 begins the downward run half a width
                        // lower, at the current x.
                        if (!next.IsMule && x <725)
                        {
                            y += midHorizontal;
                            
                            continue;
                        }
                        // Otherwise x steps back a tile width and y moves below this tile.
                        x -= domino.Width;
                        y += domino.VerticalSize + PaddingInBoard + offset; 
                        break;

                    case Direction.Down:
                        offset = 0 ;
                        domino.IsHorizontal = domino.IsMule;
                        if (!domino.IsHorizontal)
                        {
                            domino.Angle = domino.IsInverted ? 0 : MathHelper.Pi;
                        }
                        else
                        {
                            offset = -midHorizontal;
                            domino.Angle = domino.IsInverted ? (MathHelper.PiOver2 * 3) : MathHelper.PiOver2;
                        }
                        domino.Position = new Vector2(x + offset, y);
                        y += domino.VerticalSize + PaddingInBoard;
                        // Turns left once y reaches 260, or 285 when a double is next. A
                        // non-double at y up to 290 turns with x moved right by that tile's width.
                        if (y < 260 || i >= board.Count - 1)
                            break;
                        Domino next2 = board[i + 1];
                        if (next2.IsMule && y < 285)
                        {
                            continue;
                        }
                        dir = Direction.Left;
                        if (!next2.IsMule && y <= 290)
                        {
                            x += next2.Width;
                            continue;
                        }
                        x += offset;
                        y -= domino.Width;
                        break;
                    case Direction.Left:
                        offset = 0;
                        domino.IsHorizontal = !domino.IsMule;
                        // x moves before placing, as on the left arm's first run.
                        x -= domino.HorizontalSize + PaddingInBoard;
                        if (!domino.IsHorizontal)
                        {
                            offset = -midHorizontal;
                            domino.Angle = domino.IsInverted ? 0 : MathHelper.Pi;
                        }
                        else
                        {
                            domino.Angle = domino.IsInverted ? MathHelper.PiOver2 : (MathHelper.PiOver2 * 3);
                        }
                        domino.Position = new Vector2(x, y + offset);
                        // Stays on the leftward run while x is above 500, or above 450 when a
                        // double is next.
                        if (x > 500 || i >= board.Count - 1)
                            break;
                        Domino next3 = board[i + 1];
                        if (next3.IsMule && x > 450)
                        {
                            continue;
                        }
                        dir = Direction.Up;
                        if (!next3.IsMule && x >= 450)
                        {
                            x -= next3.Width;
                            y += domino.Width;
                        }
                        else
                            y += offset;
                        break;
                    case Direction.Up:
                        domino.IsHorizontal = domino.IsMule;
                        y -= domino.VerticalSize + PaddingInBoard;
                        if (!domino.IsHorizontal)
                        {
                            domino.Angle = domino.IsInverted ? MathHelper.Pi : 0;
                        }
                        else
                        {
                            offset = -midHorizontal;
                            domino.Angle = domino.IsInverted ? (MathHelper.PiOver2 * 3) : MathHelper.PiOver2;
                        }
                        domino.Position = new Vector2(x + offset, y);
                        // Same end test as the left arm's upward run, after which this arm heads
                        // right again.
                        if (y < 200 && i < board.Count - 1)
                        {
                            Domino next4 = board[i + 1];
                            if (!next4.IsMule || y < 185)
                            {
                                dir = Direction.Right;
                                if (!next4.IsMule && y >=185)
                                {
                                    y -= domino.Width;
                                }
                                else{
                                    x += domino.Width + offset;
                                    y -= midHorizontal;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Recomputes positions for the whole list and does nothing on an empty board.
        /// </summary>
        internal void UpdatePositions()
        {
            List<Domino> board = game.Board;
            if (board.Count == 0)
                return;

            // Both arms start at one point, 30 pixels right of the viewport's centre and 15 from
            // the top.
            int x = (game.ScreenManager.GraphicsDevice.Viewport.Width / 2) + 30;
            int y = 15;

            // By default the left arm gets the larger half: 5 tiles give mid 3, so indices 0 to 2
            // go left and 3 to 4 go right.
            int mid = (board.Count + 1) / 2;

            if (_lastMidDomino != null)
            {
                // A remembered split tile overrides this. If it moved from index 1 to 2 because a
                // tile was added at the front, mid becomes 3.
                mid =game.Board.IndexOf(_lastMidDomino) + 1;
            }

            UpdateBoardPositionsLeft(board, mid, x, y);
            UpdateBoardPositionsRight(board, mid, x, y);
            
            // When the count is a multiple of 3 or reaches 25, the memory is cleared and the next
            // layout splits by count again; otherwise the last left-arm tile is remembered.
            if(game.Board.Count % 3 == 0 || game.Board.Count >= 25)
            {
                _lastMidDomino = null;
            }
            else
            {
                _lastMidDomino = game.Board[mid - 1];
            }
        }
    }
}
