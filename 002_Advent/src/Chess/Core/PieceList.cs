namespace Chess.Core
{
    /// <summary>
    /// The squares of all pieces of one type and colour; add, remove and move in constant time.
    /// </summary>
    public sealed class PieceList
    {
        readonly int[] occupiedSquares;
        // Index of each square in occupiedSquares.
        readonly int[] map = new int[64];
        int numPieces;

        public PieceList (int maxPieceCount = 16)
        {
            occupiedSquares = new int[maxPieceCount];
        }

        public int Count => numPieces;

        public int this[int index] => occupiedSquares[index];

        public void AddPieceAtSquare (int square)
        {
            occupiedSquares[numPieces] = square;
            map[square] = numPieces;
            numPieces++;
        }

        public void RemovePieceAtSquare (int square)
        {
            int pieceIndex = map[square];
            // The last entry takes the removed one's place.
            occupiedSquares[pieceIndex] = occupiedSquares[numPieces - 1];
            map[occupiedSquares[pieceIndex]] = pieceIndex;
            numPieces--;
        }

        public void MovePiece (int startSquare, int targetSquare)
        {
            int pieceIndex = map[startSquare];
            occupiedSquares[pieceIndex] = targetSquare;
            map[targetSquare] = pieceIndex;
        }
    }
}
