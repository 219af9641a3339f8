using System.Collections.Generic;

namespace FourInARow
{
    /// <summary>
    /// The board the AI searches: cells[column, row] with row 0 at the bottom; 0 empty, 1 the
    /// player's piece, 2 the opponent's. Pieces drop to the lowest free row of a column, and the
    /// side to move changes only through SwitchPlayer.
    /// </summary>
    public class Field
    {
        private readonly int rows;
        private readonly int columns;
        private readonly int connect;
        private readonly bool allowDiagonals;
        private readonly int[,] cells;
        private bool isPlayersTurn;
        private int piecesNumber;
        private int winner;

        public Field(int rows, int columns, int connect, bool isPlayersTurn, bool allowDiagonals, int piecesNumber, int[,] cells)
        {
            this.rows = rows;
            this.columns = columns;
            this.connect = connect;
            this.isPlayersTurn = isPlayersTurn;
            this.allowDiagonals = allowDiagonals;
            this.piecesNumber = piecesNumber;
            this.cells = cells;
        }

        public bool IsPlayersTurn
        {
            get { return isPlayersTurn; }
        }

        public int PiecesNumber
        {
            get { return piecesNumber; }
        }

        /// <summary>
        /// 1 when the player has connected, 2 the opponent, 0 nobody yet.
        /// </summary>
        public int Winner
        {
            get { return winner; }
        }

        public bool IsOver
        {
            get { return winner != 0 || !ContainsEmptyCell(); }
        }

        public bool ContainsEmptyCell()
        {
            return piecesNumber < rows * columns;
        }

        public bool IsColumnFree(int column)
        {
            return cells[column, rows - 1] == 0;
        }

        public List<int> GetPossibleMoves()
        {
            List<int> moves = new List<int>();
            for (int c = 0; c < columns; c++)
            {
                if (IsColumnFree(c))
                {
                    moves.Add(c);
                }
            }
            return moves;
        }

        /// <summary>
        /// Drops the piece of the side to move and checks whether it connects.
        /// </summary>
        public void DropInColumn(int column)
        {
            for (int row = 0; row < rows; row++)
            {
                if (cells[column, row] == 0)
                {
                    int piece = isPlayersTurn ? 1 : 2;
                    cells[column, row] = piece;
                    piecesNumber++;
                    if (Connects(column, row, piece))
                    {
                        winner = piece;
                    }
                    return;
                }
            }
        }

        public void SwitchPlayer()
        {
            isPlayersTurn = !isPlayersTurn;
        }

        /// <summary>
        /// One move of a game in progress: drop, then pass the turn unless the game is over.
        /// </summary>
        public void Play(int column)
        {
            DropInColumn(column);
            if (!IsOver)
            {
                SwitchPlayer();
            }
        }

        /// <summary>
        /// A random free column (Unity's random, main thread only); -1 when the board is full.
        /// </summary>
        public int GetRandomMove()
        {
            List<int> moves = GetPossibleMoves();
            return moves.Count == 0 ? -1 : moves[UnityEngine.Random.Range(0, moves.Count)];
        }

        public int GetRandomMove(System.Random random)
        {
            List<int> moves = GetPossibleMoves();
            return moves.Count == 0 ? -1 : moves[random.Next(moves.Count)];
        }

        /// <summary>
        /// A deep copy that shares nothing with this field, so a worker thread can play into it.
        /// </summary>
        public Field Clone()
        {
            Field copy = new Field(rows, columns, connect, isPlayersTurn, allowDiagonals, piecesNumber, (int[,])cells.Clone());
            copy.winner = winner;
            return copy;
        }

        private bool Connects(int column, int row, int piece)
        {
            return Count(column, row, piece, 1, 0) >= connect
                || Count(column, row, piece, 0, 1) >= connect
                || (allowDiagonals && (Count(column, row, piece, 1, 1) >= connect || Count(column, row, piece, 1, -1) >= connect));
        }

        /// <summary>
        /// Length of the line of this piece through (column, row) along the direction, both ways.
        /// </summary>
        private int Count(int column, int row, int piece, int dc, int dr)
        {
            int count = 1;
            for (int sign = -1; sign <= 1; sign += 2)
            {
                int c = column + dc * sign;
                int r = row + dr * sign;
                while (c >= 0 && c < columns && r >= 0 && r < rows && cells[c, r] == piece)
                {
                    count++;
                    c += dc * sign;
                    r += dr * sign;
                }
            }
            return count;
        }
    }
}
