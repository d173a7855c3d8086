/*
 * Runs a single-hand domino game over three lists: the shuffled pool in Dominoes, the player's
 * hand in PlayerDominoes and the chain on Board. Taking a piece from the pool into the hand is
 * left to the subclass's Took. Shot moves a hand piece to one end of the chain only after Started
 * is true, using the CanShoot rules to choose its orientation. It then raises UserPlacedDomino and
 * lets the subclass decide through CheckIfLost whether the game has ended. GetState and SetState
 * save and rebuild all three lists and the started flag in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DSolitaire
{
    internal abstract class BaseDominoGame
    {
        /// <summary>
        /// Random source passed to CreateDominoes by Initialize, so each game instance gets its own
        /// shuffle.
        /// </summary>
        Random rnd = new Random();

        private const Byte DominoCount = 28;
        private const Byte PlayerDominoCount = 5;

        private ScreenManager _screenManager;

        /// <summary>
        /// Pieces not yet taken; filled once by the constructor and replaced wholesale by SetState.
        /// </summary>
        internal List<Domino> Dominoes;
        internal List<Domino> PlayerDominoes = new List<Domino>(PlayerDominoCount);
        /// <summary>
        /// Chain in play order: index 0 is the left end and the last item is the right end.
        /// </summary>
        internal List<Domino> Board = new List<Domino>();

        private bool _gameStarted = false;
        private bool _gameOver = false;

        public event EventHandler GameStarted;
        public event EventHandler UserPlacedDomino;
        public event EventHandler UserTookDomino;

        /// <summary>
        /// _screenManager must be set before Initialize, because every Domino constructor loads its
        /// texture through ScreenManager. Initialize runs before any derived constructor body.
        /// </summary>
        protected BaseDominoGame(ScreenManager screenManager)
        {
            _screenManager = screenManager;
            Initialize();
        }

        public bool Started
        {
            get
            {
                return _gameStarted;
            }
            // Setting true raises GameStarted every time, also when SetState restores a started
            // game; setting false raises nothing.
            protected set
            {
                _gameStarted = value;
                if (_gameStarted)
                {
                    OnGameStarted();
                }
            }
        }

        public bool IsOver
        {
            get
            {
                return _gameOver;
            }
            protected set
            {
                _gameOver = value;
            }
        }

        internal ScreenManager ScreenManager
        {
            get
            {
                return _screenManager;
            }
        }

        /// <summary>
        /// Applies the same rule as the static overload to this.Board. With a left end of 3, piece
        /// (3,5) fits inverted and the new left end is 5, while (2,3) fits as is and the new left
        /// end is 2.
        /// </summary>
        internal bool CanShootLeft(Domino domino, out bool isInverted)
        {
            isInverted = false;

            if (Board.Count == 0)
            {
                return true;
            }

            int number = GetLeftNumber(Board);
            bool can = false;

            if (number == domino.Number1)
            {
                can = true;
                isInverted = true;
            }
            else if (number == domino.Number2)
            {
                can = true;
            }

            return can;
        }

        /// <summary>
        /// An empty board accepts any piece uninverted. Number1 is tested first, so a double
        /// matching the end comes back inverted, which leaves its outer number the same.
        /// </summary>
        internal static bool CanShootLeft(List<Domino> Board, Domino domino, out bool isInverted)
        {
            isInverted = false;

            if (Board.Count == 0)
            {
                return true;
            }

            int number = GetLeftNumber(Board);
            bool can = false;

            if (number == domino.Number1)
            {
                can = true;
                isInverted = true;
            }
            else if (number == domino.Number2)
            {
                can = true;
            }

            return can;
        }

        internal bool CanShootRight(Domino domino, out bool isInverted)
        {
            return CanShootRight(this.Board, domino, out isInverted);
        }

        /// <summary>
        /// The mirror of the left rule. With a right end of 4, piece (4,6) fits as is and leaves 6
        /// outward, while (1,4) fits inverted and leaves 1 outward.
        /// </summary>
        internal static bool CanShootRight(List<Domino> Board, Domino domino, out bool isInverted)
        {
            isInverted = false;

            if (Board.Count == 0)
            {
                return true;
            }

            int number = GetRightNumber(Board);
            bool can = false;

            if (number == domino.Number1)
            {
                can = true;
            }
            else if (number == domino.Number2)
            {
                isInverted = true;
                can = true;
            }

            return can;
        }

        /// <summary>
        /// Builds each pair with Number1 &lt;= Number2 exactly once, 28 pieces in all, in the same
        /// order as the texture grid index computed by Domino.UpdateTextureRectangle. The array is
        /// shuffled before it is wrapped in a list.
        /// </summary>
        protected List<Domino> CreateDominoes(Random rnd)
        {
            Domino[] dominoes = {new Domino(this,0, 0), 
                                new Domino(this,0, 1), 
                                new Domino(this,0, 2), 
                                new Domino(this,0, 3), 
                                new Domino(this,0, 4), 
                                new Domino(this,0, 5), 
                                new Domino(this,0, 6), 
                                new Domino(this,1, 1), 
                                new Domino(this,1, 2), 
                                new Domino(this,1, 3), 
                                new Domino(this,1, 4), 
                                new Domino(this,1, 5), 
                                new Domino(this,1, 6), 
                                new Domino(this,2, 2), 
                                new Domino(this,2, 3), 
                                new Domino(this,2, 4), 
                                new Domino(this,2, 5),
                                new Domino(this,2, 6), 
                                new Domino(this,3, 3), 
                                new Domino(this,3, 4), 
                                new Domino(this,3, 5), 
                                new Domino(this,3, 6), 
                                new Domino(this,4, 4), 
                                new Domino(this,4, 5), 
                                new Domino(this,4, 6), 
                                new Domino(this,5, 5), 
                                new Domino(this,5, 6), 
                                new Domino(this,6, 6) 
                                };

            Shuffle(dominoes,rnd);

            var dominoList = new List<Domino>(dominoes);

            return dominoList;
        }

        /// <summary>
        /// First throws on an empty list, so callers check Board.Count first. An inverted piece
        /// shows Number2 on its left side.
        /// </summary>
        protected static int GetLeftNumber(List<Domino> Board)
        {
            var left = Board.First();

            int number = left.Number1;
            if (left.IsInverted)
            {
                number = left.Number2;
            }

            return number;
        }

        /// <summary>
        /// Like GetLeftNumber but reads the right side of the last piece, where an inverted piece
        /// shows Number1.
        /// </summary>
        protected static int GetRightNumber(List<Domino> Board)
        {
            var right = Board.Last();

            int number = right.Number2;
            if (right.IsInverted)
            {
                number = right.Number1;
            }

            return number;
        }

        private void Initialize()
        {
            Dominoes = CreateDominoes(rnd);
        }

        private void OnGameStarted()
        {
            if (GameStarted != null)
            {
                GameStarted(this, EventArgs.Empty);
            }
        }

        protected void OnUserTookDomino()
        {
            if (UserTookDomino != null)
            {
                UserTookDomino(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns false and changes nothing before the game has started or when the piece fits
        /// neither the chosen end nor an empty board.
        /// </summary>
        public virtual bool Shot(Domino domino, bool left)
        {
            if (!_gameStarted)
            {
                return false;
            }

            bool OK = false;
            bool isInverted = false;
            if (left)
            {
                OK = CanShootLeft(domino, out isInverted);
            }
            else
            {
                OK = CanShootRight(domino, out isInverted);
            }

            if (OK)
            {
                // Orientation is stored before insertion so that GetLeftNumber and GetRightNumber
                // read the correct outer number from now on.
                domino.IsInverted = isInverted;
                if (left)
                {
                    this.Board.Insert(0, domino);
                }
                else
                {
                    this.Board.Add(domino);
                }

                // List.Remove simply returns false when the piece was not in the hand.
                PlayerDominoes.Remove(domino);

                if (UserPlacedDomino != null)
                {
                    UserPlacedDomino(this, EventArgs.Empty);
                }

                // Runs after the board and hand are updated, so the end check sees the new chain
                // ends.
                CheckIfLost();
            }

            return OK;
        }

        protected abstract void CheckIfLost();

        /// <summary>
        /// In-place shuffle: at step i a random slot from i to n-1 is swapped into i. Slots below i
        /// stay fixed, so each permutation is equally likely.
        /// </summary>
        private void Shuffle<T>(T[] dominoes, Random rnd)
        {
            int n = dominoes.Length;
            for (int i = 0; i < n; i++)
            {
                int r = rnd.Next(i, n);
                T tmp = dominoes[r];
                dominoes[r] = dominoes[i];
                dominoes[i] = tmp;
            }
        }

        public abstract bool Took(Domino domino);

        /// <summary>
        /// Layout is pool, hand, board, started flag; SetState reads the same indices back.
        /// </summary>
        internal virtual object GetState()
        {
            object[] data = new object[4];
            data[0] = Domino.GetState(this.Dominoes);
            data[1] = Domino.GetState(this.PlayerDominoes);
            data[2] = Domino.GetState(this.Board);
            data[3] = this.Started;
            return data;
        }

        /// <summary>
        /// Creates new Domino instances for all three lists, so references held to old pieces no
        /// longer belong to the game.
        /// </summary>
        internal virtual void SetState(object state)
        {
            var data = (object[])state;
            Dominoes = Domino.CreateListFromState(this, data[0]);
            PlayerDominoes = Domino.CreateListFromState(this, data[1]);
            Board = Domino.CreateListFromState(this, data[2]);
            Started = (bool)data[3];
        }
    }
}
