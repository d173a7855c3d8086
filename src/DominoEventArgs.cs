/*
 * Event argument types that carry a domino; the shot variant adds a Left flag.
 */
using System;

namespace DSolitaire
{
    class DominoEventArgs : EventArgs
    {
        public Domino Domino{get;set;}
    }

    class DominoShotEventArgs : EventArgs
    {
        public Domino Domino{get;set;}
        public bool Left{ get; set; }
    }
}
