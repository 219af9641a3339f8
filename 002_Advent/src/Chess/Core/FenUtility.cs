/*
 * Turns FEN text into a PositionInfo that Board.LoadPosition copies into the board, and writes a
 * Board back out as FEN. Parsing walks the placement field from rank 8 down to rank 1, then reads
 * the later fields, giving defaults for any that are missing. Writing reverses the same steps from
 * the board's squares and its current GameState.
 */
using System;
using System.Text;

namespace Chess.Core
{
    /// <summary>
    /// Reads and writes Forsyth-Edwards Notation: placement, side to move, castling, en passant square,
    /// half-move clock and move number.
    /// </summary>
    public static class FenUtility
    {
        public const string StartPositionFEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";

        /// <summary>
        /// Plain parse result whose initial values stand for absent fields: white to move, no
        /// castling, no en passant, clock 0, move 1.
        /// </summary>
        public sealed class PositionInfo
        {
            public readonly int[] squares = new int[64];
            public bool whiteToMove = true;
            public int castlingRights;
            public int epFile = -1;
            public int fiftyMovePlyCount;
            public int moveCount = 1;
        }

        /// <summary>Throws an ArgumentException for text that is not a position.</summary>
        public static PositionInfo PositionFromFen (string fen)
        {
            if (string.IsNullOrWhiteSpace (fen)) {
                throw new ArgumentException ("Empty FEN");
            }
            PositionInfo info = new PositionInfo ();
            // Repeated spaces give no empty sections, so field positions stay fixed; sections[0]
            // exists because blank text was rejected above.
            string[] sections = fen.Trim ().Split (' ', StringSplitOptions.RemoveEmptyEntries);

            int file = 0;
            int rank = 7;
            foreach (char symbol in sections[0]) {
                if (symbol == '/') {
                    file = 0;
                    rank--;
                } else if (char.IsDigit (symbol)) {
                    // A digit skips that many empty files, so "8" moves file from 0 to 8.
                    file += symbol - '0';
                } else {
                    int piece = Piece.FromSymbol (symbol);
                    // Checking the file and rank before writing keeps a piece past the eighth file
                    // or below the first rank from being placed.
                    if (piece == Piece.None || file > 7 || rank < 0) {
                        throw new ArgumentException ("Bad FEN placement: " + fen);
                    }
                    info.squares[BoardHelper.IndexFromCoord (file, rank)] = piece;
                    file++;
                }
            }
            // Eight ranks need exactly seven slashes, which leaves rank at 0.
            if (rank != 0) {
                throw new ArgumentException ("Bad FEN placement: " + fen);
            }

            info.whiteToMove = sections.Length < 2 || sections[1] == "w";
            string castling = sections.Length > 2 ? sections[2] : "-";
            // Bits match GameState: K 1, Q 2, k 4, q 8, so "Kq" gives 9.
            info.castlingRights = (castling.Contains ('K') ? 1 : 0) | (castling.Contains ('Q') ? 2 : 0)
                | (castling.Contains ('k') ? 4 : 0) | (castling.Contains ('q') ? 8 : 0);
            if (sections.Length > 3 && sections[3] != "-") {
                // Only the file letter is kept; the en passant rank follows from the side to move.
                info.epFile = BoardHelper.fileNames.IndexOf (sections[3][0]);
            }
            if (sections.Length > 4) {
                // int.Parse throws FormatException for non-numeric clock fields, not the
                // ArgumentException used for placement errors.
                info.fiftyMovePlyCount = int.Parse (sections[4]);
            }
            if (sections.Length > 5) {
                // Move numbers below 1 become 1, so Board's ply count from (moveCount - 1) * 2 is
                // never negative.
                info.moveCount = Math.Max (1, int.Parse (sections[5]));
            }
            return info;
        }

        public static string CurrentFen (Board board)
        {
            StringBuilder fen = new StringBuilder ();
            for (int rank = 7; rank >= 0; rank--) {
                int emptyFiles = 0;
                for (int file = 0; file < 8; file++) {
                    int piece = board.Square[BoardHelper.IndexFromCoord (file, rank)];
                    if (piece == Piece.None) {
                        emptyFiles++;
                        continue;
                    }
                    // Counted empty files are written as one digit before the next piece and,
                    // below, at the end of the rank.
                    if (emptyFiles > 0) {
                        fen.Append (emptyFiles);
                        emptyFiles = 0;
                    }
                    fen.Append (Piece.GetSymbol (piece));
                }
                if (emptyFiles > 0) {
                    fen.Append (emptyFiles);
                }
                if (rank > 0) {
                    fen.Append ('/');
                }
            }

            fen.Append (board.IsWhiteToMove ? " w " : " b ");

            int rights = board.CurrentGameState.castlingRights;
            string castling = ((rights & 1) != 0 ? "K" : "") + ((rights & 2) != 0 ? "Q" : "")
                + ((rights & 4) != 0 ? "k" : "") + ((rights & 8) != 0 ? "q" : "");
            fen.Append (castling.Length == 0 ? "-" : castling);

            int epFile = board.CurrentGameState.enPassantFile;
            // With white to move the last double push was black's, so the square it passed is on
            // rank 6; with black to move it is on rank 3.
            fen.Append (' ').Append (epFile < 0 ? "-" : BoardHelper.fileNames[epFile] + (board.IsWhiteToMove ? "6" : "3"));

            fen.Append (' ').Append (board.FiftyMoveCounter);
            // Reverses LoadPosition's ply formula: ply 9 gives move 5.
            fen.Append (' ').Append (board.plyCount / 2 + 1);
            return fen.ToString ();
        }
    }
}
