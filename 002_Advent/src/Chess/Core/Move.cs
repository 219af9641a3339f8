/*
 * Packs a chess move into a ushort and unpacks its squares, flag and promotion piece; Board and
 * MoveGenerator read the flag to handle en passant, castling, double pushes and promotions.
 */
namespace Chess.Core
{
    /// <summary>
    /// A move packed in 16 bits: start square (bits 0-5), target square (bits 6-11) and flag (bits 12-15).
    /// Value 0 is the null move.
    /// </summary>
    public readonly struct Move
    {
        public const int NoFlag = 0;
        public const int EnPassantCaptureFlag = 1;
        public const int CastleFlag = 2;
        public const int PawnTwoUpFlag = 3;
        public const int PromoteToQueenFlag = 4;
        public const int PromoteToKnightFlag = 5;
        public const int PromoteToRookFlag = 6;
        public const int PromoteToBishopFlag = 7;

        readonly ushort moveValue;

        public Move (ushort moveValue)
        {
            this.moveValue = moveValue;
        }

        public Move (int startSquare, int targetSquare)
        {
            // The cast keeps only 16 bits, so squares must be 0 to 63 and flags 0 to 15 to survive
            // the packing.
            moveValue = (ushort) (startSquare | targetSquare << 6);
        }

        public Move (int startSquare, int targetSquare, int flag)
        {
            // A double push e2e4 packs as 12 | 28 << 6 | 3 << 12 = 14092.
            moveValue = (ushort) (startSquare | targetSquare << 6 | flag << 12);
        }

        /// <summary>Saved games keep moves as ints.</summary>
        public int Value => moveValue;
        /// <summary>
        /// Zero means start and target a1 with no flag, which no real move has.
        /// </summary>
        public bool IsNull => moveValue == 0;
        public int StartSquare => moveValue & 0b111111;
        public int TargetSquare => (moveValue >> 6) & 0b111111;
        public int MoveFlag => moveValue >> 12;
        /// <summary>
        /// Flags 4 to 7 are the four promotion kinds.
        /// </summary>
        public bool IsPromotion => MoveFlag >= PromoteToQueenFlag;

        public int PromotionPieceType {
            get {
                switch (MoveFlag) {
                    case PromoteToQueenFlag: return Piece.Queen;
                    case PromoteToKnightFlag: return Piece.Knight;
                    case PromoteToRookFlag: return Piece.Rook;
                    case PromoteToBishopFlag: return Piece.Bishop;
                    default: return Piece.None;
                }
            }
        }

        public static Move NullMove => new Move (0);

        /// <summary>
        /// Compares packed values, so moves that differ only in flag are different.
        /// </summary>
        public static bool SameMove (Move a, Move b) => a.moveValue == b.moveValue;

        /// <summary>Long algebraic name, e.g. "e2e4" or "b7b8q".</summary>
        public string Name => IsNull ? "null" : BoardHelper.SquareNameFromIndex (StartSquare) + BoardHelper.SquareNameFromIndex (TargetSquare)
            + (IsPromotion ? char.ToLower (Piece.GetSymbol (PromotionPieceType)).ToString () : "");

        public override string ToString () => Name;
    }
}
