/*
 * Event data naming which player index raised an event; the index is set at construction and
 * read-only.
 */
using System;
using Microsoft.Xna.Framework;

namespace DSolitaire
{
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex) 
        {
        this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
