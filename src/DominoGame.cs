using System;
using System.Collections.Generic;
using DSolitaire.Screens;

namespace DSolitaire
{
    /// <summary>
    /// Representa um jogo de dominó entre pessoa (usuário) e máquina (computador)
    /// </summary>
    class DominoGame : BaseDominoGame
    {
        /// <summary>
        /// Cria o adversário e passa a vez ao jogador (IsPlayerTurn = true)
        /// </summary>
        public DominoGame(ScreenManager screenManager)
            : base(screenManager)
        {
            // The opponent keeps the level it is given here; Computer.Shot reads it on every move
            // to choose between first-fit play and a search depth.
            _computer = new Computer(this, Solitaire.Level);
            // The player draws first. Took hands the turn to the computer once the player holds 7
            // tiles.
            IsPlayerTurn = true;
        }

        Computer _computer;

        public List<Domino> ComputerDominoes = new List<Domino>();

        /// <summary>
        /// Indica se é a vez do jogador
        /// </summary>
        public bool IsPlayerTurn { get; private set; }

        /// <summary>
        /// Soma todos os pontos de um conjunto de dominós e retorna o total
        /// </summary>
        internal static int AddDots(List<Domino> dominoes)
        {
            // Each tile counts both halves: 3|4 and 0|6 give 13. An empty list gives 0.
            int total = 0;
            foreach (var domino in dominoes)
                total += domino.Number1 + domino.Number2;
            return total;
        }

        /// <summary>
        /// Verifica se o usuário (jogador) pode jogar
        /// </summary>
        bool CanUserPlay()
        {
            // A tile counts as playable if it fits either end of the line. The inverted result is
            // not needed here. An empty hand returns false.
            for (int i = 0; i < PlayerDominoes.Count; i++)
            {
                var domino = PlayerDominoes[i];
                bool inverted;
                if (CanShootLeft(domino, out inverted))
                    return true;

                if (CanShootRight(domino, out inverted))
                    return true;
            }

            return false;
        }

        protected override void CheckIfLost()
        {
        }

        /// <summary>
        /// Realiza a jogada final do computador
        /// </summary>
        internal void ComputerFinalShot(Domino domino, bool left)
        {
            // The tile leaves the hand before Shot runs. Shot can lead through VerifyUserPass back
            // into ComputerPlay, and that call must not see this tile in the hand again.
            ComputerDominoes.Remove(domino);
            Shot(domino, left);
            domino.IsFromOponent = false;
            domino.IsInBoneyard = false;

            // The computer's win is checked only after Shot and anything it set off have finished.
            if (ComputerDominoes.Count == 0)
                GameOverComputerWon();
        }

        /// <summary>
        /// Realiza a jogada final do computador de comprar uma peça do monte de sobras
        /// </summary>
        internal void ComputerFinalTookOne(Domino domino)
        {
            // The tile is still in Dominoes until this point, because ComputerTakeOne only
            // announces it. Insert(0) makes the newest tile the first one SimplestShot tries.
            domino.IsInBoneyard = false;
            domino.IsFromOponent = true;
            Dominoes.Remove(domino);
            ComputerDominoes.Insert(0, domino);

            // In the opening the computer keeps drawing one tile at a time until it has 7. Then
            // the player gets the turn and the game counts as started. After the opening, a draw
            // is followed by another attempt to play, which may draw again.
            if (!Started)
            {
                if (ComputerDominoes.Count == 7)
                {
                    IsPlayerTurn = true;
                    Started = true;
                }
                else
                    ComputerTakeOne();
            }
            else
                ComputerPlay();

            // This is raised only after any follow-up draws or plays have run.
            OnUserTookDomino();
        }

        /// <summary>
        /// Realiza uma jogada do computador
        /// </summary>
        private void ComputerPlay()
        {
            // The order is: place a tile, else draw one, else pass. A draw ends this call, and
            // placing resumes when ComputerFinalTookOne runs. The turn goes to the player only
            // when the boneyard is empty. If the player cannot play either, the game is blocked
            // and ends.
            if (!_computer.Shot())
            {
                if (!ComputerTakeOne())
                {
                    IsPlayerTurn = true;
                    if (!CanUserPlay())
                    {
                        GameOverClosedGame();
                        return;
                    }
                    OnComputerPass();
                }
            }
        }

        /// <summary>
        /// Evento ocorrido quando o computador tem que passar a vez, pois não cabe nenhuma peça, nem há no monte de sobras
        /// </summary>
        public event EventHandler ComputerPass;

        /// <summary>
        /// Evento ocorrido quando o computador toca uma peça em algum monte
        /// </summary>
        public event EventHandler<DominoShotEventArgs> ComputerShot;

        /// <summary>
        /// Evento ocorrido quando o computador compra uma peça do monte de sobras
        /// </summary>
        public event EventHandler<DominoEventArgs> ComputerTookOne;

        /// <summary>
        /// Realiza a jogada do computador de comprar uma peça do monte de sobras. Retorna se a jogada ocorreu, ou seja, se haviam peças no monte de sobras
        /// </summary>
        internal bool ComputerTakeOne()
        {
            // This always offers the first boneyard tile. The tile is not removed here, and true
            // is returned even if nobody handles ComputerTookOne.
            if (Dominoes.Count > 0)
            {
                var domino = Dominoes[0];
                OnComputerTookOne(domino);
                return true;
            }

            return false;
        }

        private void GameOverClosedGame()
        {
            IsOver = true;
            AudioManager.PlaySound("Wrong");
            GameOverShowAll();
        }

        private void GameOverComputerWon()
        {
            IsOver = true;
            AudioManager.PlaySound("Lost");
            GameOverShowAll();
        }

        /// <summary>
        /// At game end, IsFromOponent and IsInBoneyard are cleared on every tile still in the
        /// computer's hand or the boneyard.
        /// </summary>
        private void GameOverShowAll()
        {
            foreach (var domino in ComputerDominoes)
            {
                domino.IsFromOponent = false;
                domino.IsInBoneyard = false;
            }

            foreach (var domino in Dominoes)
            {
                domino.IsFromOponent = false;
                domino.IsInBoneyard = false;
            }
        }

        private void GameOverUserWon()
        {
            IsOver = true;
            AudioManager.PlaySound("Won");

            GameOverShowAll();
        }

        /// <summary>
        /// Layout: index 0 holds the base state and index 1 the computer's hand. SetState reads the
        /// same indices.
        /// </summary>
        internal override object GetState() => new object[]
        {
            base.GetState(),
            Domino.GetState(ComputerDominoes)
        };

        /// <summary>
        /// Dispara o evento ComputerPass
        /// </summary>
        void OnComputerPass()
        {
            if (ComputerPass != null)
                ComputerPass(this, EventArgs.Empty);
        }

        /// <summary>
        /// Dispara o evento ComputerShot
        /// </summary>
        void OnComputerShot(Domino domino, bool left)
        {
            if (ComputerShot != null)
            {
                var e = new DominoShotEventArgs();
                e.Domino = domino;
                e.Left = left;
                ComputerShot(this, e);
            }
        }

        /// <summary>
        /// Dispara o evento ComputerTookOne
        /// </summary>
        void OnComputerTookOne(Domino domino)
        {
            if (ComputerTookOne != null)
                ComputerTookOne(this, new DominoEventArgs { Domino = domino });
        }

        /// <summary>
        /// Evento ocorrido quando o usuário tem que passar a vez, pois não cabe nenhuma peça e não há no monte de sobras
        /// </summary>
        public event EventHandler UserPass;

        /// <summary>
        /// Dispara o evento UserPass
        /// </summary>
        void OnUserPass()
        {
            if (UserPass != null)
                UserPass(this, EventArgs.Empty);
        }

        internal override void SetState(object data)
        {
            var dataArray = (object[])data;
            ComputerDominoes = Domino.CreateListFromState(this, dataArray[1]);
            base.SetState(dataArray[0]);
        }

        /// <summary>
        /// Verifica se é valido a jogada do domino fornecido indo para o lado solicitado
        /// </summary>
        public override bool Shot(Domino domino, bool left)
        {
            // Only an accepted play flips the turn. After the player's tile, an empty hand wins
            // the game; otherwise the computer replies at once, inside this call. After the
            // computer's tile, the player may be forced to pass, unless that tile was its last.
            bool retValue = base.Shot(domino, left);
            if (retValue)
            {
                IsPlayerTurn = !IsPlayerTurn;
                if (!IsPlayerTurn)
                {
                    if (PlayerDominoes.Count == 0)
                        GameOverUserWon();
                    else
                        ComputerPlay();
                }
                else if (ComputerDominoes.Count > 0)
                    VerifyUserPass();
            }

            return retValue;
        }

        /// <summary>
        /// Realiza a compra do jogador
        /// </summary>
        public override bool Took(Domino domino)
        {
            // VerifyIfCanTake runs first so a forbidden draw never removes the tile. Remove is
            // false for a tile that is not in the boneyard.
            if (VerifyIfCanTake() && Dominoes.Remove(domino))
            {
                PlayerDominoes.Add(domino);
                domino.IsInBoneyard = false;

                // Once the player holds 7 opening tiles, the computer starts drawing its own 7.
                // Started is set in ComputerFinalTookOne.
                if (!Started && PlayerDominoes.Count == 7)
                {
                    IsPlayerTurn = false;
                    ComputerTakeOne();
                }

                OnUserTookDomino();
                VerifyUserPass();
                return true;
            }

            AudioManager.PlaySound("Wrong");
            return false;
        }

        /// <summary>
        /// Verifica se pode comprar uma peça disponível do monte de sobras
        /// </summary>
        private bool VerifyIfCanTake()
        {
            // During the opening, drawing is always allowed. After it, the player may draw only
            // when no tile fits.
            if (!Started)
                return true;

            if (CanUserPlay())
                return false;

            return true;
        }

        /// <summary>
        /// Verifica se o jogador deve passar a vez, pois não tem peça que cabe e non monte de sobras não há peças disponíveis
        /// </summary>
        private void VerifyUserPass()
        {
            // The player passes only when nothing fits and the boneyard is empty, since otherwise
            // they must draw. On a pass the turn goes to the computer, which moves at once.
            if (Dominoes.Count == 0 && !CanUserPlay())
            {
                OnUserPass();
                IsPlayerTurn = false;
                ComputerPlay();
            }
        }

        /// <summary>
        /// Representa o computador (máquina) como adversário
        /// </summary>
        internal class Computer
        {
            public DominoGame game;
            int _level;

            public Computer(DominoGame game, int level)
            {
                this.game = game;
                _level = level;
            }

            /// <summary>
            /// These are copies made in Shot, so the search can add and remove tiles without
            /// touching the game's lists. The Domino objects are shared, though: IsInverted is set
            /// on real tiles during the search and reset to false afterwards.
            /// </summary>
            List<Domino> _board, _dominoes, _computerDominoes, _playerDominoes;

            void CompareDominoes(List<Domino> original, List<Domino> final)
            {
                for (int i = 0; i < original.Count; i++)
                {
                }
            }

            /// <summary>
            /// Avalia o tabuleiro
            /// </summary>
            int EvalBoard()
            {
                // The score is from the computer's side, so higher is better. An empty player hand
                // scores -1000 and an empty computer hand +1000. Example: the player has 3 tiles
                // with 20 dots (9+20=29) and the computer has 2 tiles with 7 dots (4+7=11), giving
                // 18. Squaring the count weighs tiles held more than dots.
                if (_playerDominoes.Count == 0)
                    return -1000;

                if (_computerDominoes.Count == 0)
                    return 1000;

                int playerDotsSum = AddDots(_playerDominoes);
                int computerDotsSum = AddDots(_computerDominoes);

                return _playerDominoes.Count * _playerDominoes.Count + playerDotsSum - (_computerDominoes.Count * _computerDominoes.Count + computerDotsSum);
            }

            /// <summary>
            /// Busca a jogada que maximiza a vantagem
            /// </summary>
            int Max(int depth, out Domino dominoToPlay)
            {
                // The result stays null at a leaf, or when no tile fits even after simulated
                // draws.
                dominoToPlay = null;
                if (depth == 0 || _computerDominoes.Count == 0 || _playerDominoes.Count == 0)
                    return EvalBoard();

                int result = int.MinValue;

                bool atLeastOne = false;

                for (int i = 0; i < _computerDominoes.Count; i++)
                    MaxShoot(depth, ref result, ref atLeastOne, i, ref dominoToPlay);

                // When nothing fits, this simulates drawing from the front of the boneyard copy
                // until a tile fits. Drawing does not use up depth. If the boneyard runs out, the
                // position is scored as a pass. A tile chosen this way is not in the real hand, so
                // Shot checks for that.
                if (!atLeastOne)
                {
                    var dominoesRemoved = new List<Domino>();
                    while (_dominoes.Count > 0)
                    {
                        var domino = _dominoes[0];
                        dominoesRemoved.Insert(0, domino);
                        _dominoes.RemoveAt(0);
                        _computerDominoes.Add(domino);

                        MaxShoot(depth, ref result, ref atLeastOne, _computerDominoes.Count - 1, ref dominoToPlay);
                        if (atLeastOne)
                            break;
                    }

                    if (!atLeastOne)
                        result = EvalBoard();

                    // The drawn tiles, last drawn first, are taken back out of the hand and returned
                    // to the front of the boneyard copy, so its order is as before.
                    foreach (var domino in dominoesRemoved)
                    {
                        _dominoes.Insert(0, domino);
                        _computerDominoes.Remove(domino);
                    }
                }

                return result;
            }

            /// <summary>
            /// The tile is placed, the opponent's reply is searched one ply shallower, and then
            /// every step is undone in reverse. Reinserting at the same index keeps the caller's
            /// loop index valid. The strict &gt; keeps the first of equal scores. Only the tile is
            /// recorded, not the end it went on.
            /// </summary>
            void MaxShoot(int depth, ref int result, ref bool atLeastOne, int indexInComputerDominoes, ref Domino dominoToPlay)
            {
                var domino = _computerDominoes[indexInComputerDominoes];
                bool inverted;
                if (CanShootLeft(_board, domino, out inverted))
                {
                    atLeastOne = true;
                    domino.IsInverted = inverted;
                    _board.Insert(0, domino);
                    _computerDominoes.RemoveAt(indexInComputerDominoes);
                    int temp = Min(depth - 1);
                    if (temp > result)
                    {
                        result = temp;
                        dominoToPlay = domino;
                    }
                    _computerDominoes.Insert(indexInComputerDominoes, domino);
                    _board.RemoveAt(0);
                    domino.IsInverted = false;
                }

                if (CanShootRight(_board, domino, out inverted))
                {
                    atLeastOne = true;
                    domino.IsInverted = inverted;
                    _board.Add(domino);
                    _computerDominoes.RemoveAt(indexInComputerDominoes);
                    int temp = Min(depth - 1);
                    if (temp > result)
                    {
                        result = temp;
                        dominoToPlay = domino;
                    }
                    _computerDominoes.Insert(indexInComputerDominoes, domino);
                    _board.RemoveAt(_board.Count - 1);
                    domino.IsInverted = false;
                }
            }

            /// <summary>
            /// Busca a jogada que minimiza a vantagem
            /// </summary>
            int Min(int depth)
            {
                // This mirrors Max for the player's replies and keeps the lowest score. The
                // player's simulated draws come from the same boneyard copy in its current order.
                if (depth == 0 || _computerDominoes.Count == 0 || _playerDominoes.Count == 0)
                    return EvalBoard();

                int result = int.MaxValue;

                bool atLeastOne = false;

                for (int i = 0; i < _playerDominoes.Count; i++)
                    MinShoot(depth, ref result, ref atLeastOne, i);

                if (!atLeastOne)
                {
                    var dominoesRemoved = new List<Domino>();
                    while (_dominoes.Count > 0)
                    {
                        var domino = _dominoes[0];
                        dominoesRemoved.Insert(0, domino);
                        _dominoes.RemoveAt(0);
                        _playerDominoes.Add(domino);

                        MinShoot(depth, ref result, ref atLeastOne, _playerDominoes.Count - 1);
                        if (atLeastOne)
                            break;
                    }

                    if (!atLeastOne)
                        result = EvalBoard();

                    foreach (var domino in dominoesRemoved)
                    {
                        _dominoes.Insert(0, domino);
                        _playerDominoes.Remove(domino);
                    }
                }

                return result;
            }

            void MinShoot(int depth, ref int result, ref bool atLeastOne, int indexInPlayerDominoes)
            {
                // Min only needs scores, so the tile Max picks is discarded.
                Domino dummy;
                var domino = _playerDominoes[indexInPlayerDominoes];
                //pode jogar no inicio
                bool inverted;
                if (CanShootLeft(_board, domino, out inverted))
                {
                    atLeastOne = true;
                    domino.IsInverted = inverted;
                    _board.Insert(0, domino);
                    _playerDominoes.RemoveAt(indexInPlayerDominoes);
                    int temp = Max(depth - 1, out dummy);
                    if (temp < result)
                        result = temp;
                    _playerDominoes.Insert(indexInPlayerDominoes, domino);
                    _board.RemoveAt(0);
                    domino.IsInverted = false;
                }

                //pode jogar no final
                if (CanShootRight(_board, domino, out inverted))
                {
                    atLeastOne = true;
                    domino.IsInverted = inverted;
                    _board.Add(domino);
                    _playerDominoes.RemoveAt(indexInPlayerDominoes);
                    int temp = Max(depth - 1, out dummy);
                    if (temp < result)
                        result = temp;
                    _playerDominoes.Insert(indexInPlayerDominoes, domino);
                    _board.RemoveAt(_board.Count - 1);
                    domino.IsInverted = false;
                }
            }

            /// <summary>
            /// Realiza uma jogada informando o domino e para onde o dominó da máquina deve ir
            /// </summary>
            void Shoot(Domino domino, bool left)
            {
                game.OnComputerShot(domino, left);
            }

            /// <summary>
            /// This tries the real board, left end first. It returns true once ComputerShot is
            /// raised; the tile stays in ComputerDominoes until ComputerFinalShot.
            /// </summary>
            bool ShootIfPossible(Domino domino)
            {
                bool inverted;
                if (game.CanShootLeft(domino, out inverted))
                {
                    Shoot(domino, true);
                    return true;
                }

                if (game.CanShootRight(domino, out inverted))
                {
                    Shoot(domino, false);
                    return true;
                }

                return false;
            }

            internal bool Shot()
            {
                // Level 1 never searches.
                if (_level == 1)
                    return SimplestShot();

                _board = new List<Domino>(game.Board);
                _dominoes = new List<Domino>(game.Dominoes);
                _computerDominoes = new List<Domino>(game.ComputerDominoes);
                _playerDominoes = new List<Domino>(game.PlayerDominoes);

                // Level 2 searches 6 plies, level 3 searches 12, and any other level except 1
                // searches 8. Each ply is one placement.
                int depth = 8;
                if (_level == 2)
                    depth = 6;
                else if (_level == 3)
                    depth = 12;

                Domino dominoToPlay;
                Max(depth, out dominoToPlay);
                if (dominoToPlay != null)
                {
                    // The search may pick a tile it only drew in simulation, which the computer
                    // cannot play yet.
                    if (game.ComputerDominoes.Contains(dominoToPlay))
                    {
                        // ShootIfPossible picks the end again, left first, so the end used may
                        // differ from the one the search scored.
                        return ShootIfPossible(dominoToPlay);
                    }
                    else
                        return SimplestShot();
                }
                else
                    return SimplestShot();
            }

            bool SimplestShot()
            {
                // This plays the first tile in hand order that fits, preferring the left end. It
                // returns false when nothing fits, which makes ComputerPlay draw.
                bool result = false;
                for (int i = 0; i < game.ComputerDominoes.Count; i++)
                {
                    var domino = game.ComputerDominoes[i];
                    result = ShootIfPossible(domino);
                    if (result)
                        break;
                }

                return result;
            }
        }
    }
}
