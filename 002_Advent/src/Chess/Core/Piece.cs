namespace Chess.Core
{
    /// <summary>
    /// A piece is one int: the type in the low three bits and the colour in bit 3 (White 0, Black 8).
    /// </summary>
    public static class Piece
    {
        public const int None = 0;
        public const int Pawn = 1;
        public const int Knight = 2;
        public const int Bishop = 3;
        public const int Rook = 4;
        public const int Queen = 5;
        public const int King = 6;

        public const int White = 0;
        public const int Black = 8;

        const int typeMask = 0b0111;
        const int colourMask = 0b1000;

        public static int MakePiece (int pieceType, int pieceColour) => pieceType | pieceColour;

        public static int MakePiece (int pieceType, bool pieceIsWhite) => MakePiece (pieceType, pieceIsWhite ? White : Black);

        public static int PieceType (int piece) => piece & typeMask;

        public static int PieceColour (int piece) => piece & colourMask;

        public static bool IsWhite (int piece) => piece != None && (piece & colourMask) == White;

        public static bool IsColour (int piece, int colour) => piece != None && (piece & colourMask) == colour;

        /// <summary>0 for white, 1 for black: the index into the board's piece lists.</summary>
        public static int ColourIndex (int piece) => (piece & colourMask) == White ? 0 : 1;

        public static bool IsOrthogonalSlider (int piece) => PieceType (piece) == Rook || PieceType (piece) == Queen;

        public static bool IsDiagonalSlider (int piece) => PieceType (piece) == Bishop || PieceType (piece) == Queen;

        /// <summary>FEN letter: upper case for white.</summary>
        public static char GetSymbol (int piece)
        {
            char symbol = " pnbrqk"[PieceType (piece)];
            return IsWhite (piece) ? char.ToUpper (symbol) : symbol;
        }

        /// <summary>Inverse of GetSymbol; None for a letter that names no piece.</summary>
        public static int FromSymbol (char symbol)
        {
            int type = "pnbrqk".IndexOf (char.ToLower (symbol)) + 1;
            return type == 0 ? None : MakePiece (type, char.IsUpper (symbol));
        }
    }
}
