/*
 * A solitaire rule set on top of BaseDominoGame: the player draws from the pool until the hand
 * holds five, and the game starts at the first full hand. Each draw or placement then runs
 * CheckIfLost, which marks a win when the pool and hand are both empty. It marks a loss when no
 * hand piece fits either end at a point where no further draw is possible.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DSolitaire
{
    class SolitaireGame: BaseDominoGame
    {
        /// <summary>
        /// Only meaningful once IsOver is true; neither it nor IsOver is written by GetState.
        /// </summary>
        private bool _lost;

        public SolitaireGame(ScreenManager screenManager)
            : base(screenManager)
        {
        }

        public bool Lost
        {
            get
            {
                return _lost;
            }
        }

        /// <summary>
        /// With pieces still in the pool and a hand under five, the player can still draw, so
        /// nothing is decided.
        /// </summary>
        protected override void CheckIfLost()
        {
            if (Dominoes.Count > 0)//There are still dominoes left in the game
            {
                if (PlayerDominoes.Count < 5)
                {
                    return;
                }
            }
            else//no dominoes left, if player has no more dominoes:win
            {
                if (PlayerDominoes.Count <= 0)
                {
                    AudioManager.PlaySound("Won");
                    IsOver = true;
                    _lost = false;
                    return;
                }
            }

            // An empty board accepts anything, so a non-empty hand never loses before the first
            // piece is placed.
            bool dummy;
            for (int iDomino = 0; iDomino < PlayerDominoes.Count; iDomino++)
            {
                var domino = PlayerDominoes[iDomino];
                if (CanShootLeft(domino, out dummy) || CanShootRight(domino, out dummy))
                {
                    return;
                }
            }

            AudioManager.PlaySound("Lost");
            IsOver = true;
            _lost = true;
        }

        /// <summary>
        /// Wraps the base state in a one-element array; SetState unwraps the same shape.
        /// </summary>
        internal override object GetState()
        {
            object[] data = new object[1];
            data[0] = base.GetState();
            return data;
        }

        internal override void SetState(object state)
        {
            var data = (object[])state;
            base.SetState(data[0]);
        }

        /// <summary>
        /// The piece must actually be in the pool and the hand must hold fewer than five, otherwise
        /// the call plays the "Wrong" sound and returns false.
        /// </summary>
        public override bool Took(Domino domino)
        {
            if ((PlayerDominoes.Count < 5) && Dominoes.Remove(domino))
            {
                PlayerDominoes.Add(domino);                
                domino.IsInBoneyard = false;

                if (!Started)
                {
                    if (PlayerDominoes.Count == 5)
                    {
                        Started = true;
                    }
                }
                // This also runs on the draw that starts the game, since the hand is then exactly
                // five.
                if (Started)
                {
                    if (PlayerDominoes.Count == 5 || Dominoes.Count == 0)
                    {
                        CheckIfLost();
                    }
                }
                OnUserTookDomino();

                return true;
            }
            else
            {
                AudioManager.PlaySound("Wrong");
                return false;
            }
        }
    }
}
