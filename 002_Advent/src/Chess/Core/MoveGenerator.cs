/*
 * Generates moves for the side to move on a Board. GenerateMoves stores the board and the capture
 * filter in fields shared by the helpers, and collects pseudo-legal king, rook, bishop, queen,
 * knight and pawn moves through Add. It then filters them by making each move on the board,
 * testing the mover's king square and unmaking the move. A new list is returned on each call.
 */
using System.Collections.Generic;

namespace Chess.Core
{
    /// <summary>
    /// Legal moves of the side to move: every pseudo-legal move is tried on the board and kept only if
    /// it leaves the mover's king unattacked. Castling also needs the king's path free of attacks.
    /// </summary>
    public sealed class MoveGenerator
    {
        /// <summary>
        /// Set at the start of each GenerateMoves call and read by every helper, so each call
        /// replaces the previous call's board and filter.
        /// </summary>
        Board board;
        List<Move> moves;
        bool capturesOnly;

        /// <summary>capturesOnly keeps captures and promotions (for the quiescence search).</summary>
        public List<Move> GenerateMoves (Board board, bool capturesOnly = false)
        {
            this.board = board;
            this.capturesOnly = capturesOnly;
            // The helpers add to the moves field, which points at this list for the whole call.
            List<Move> pseudoLegal = new List<Move> (64);
            moves = pseudoLegal;

            int us = board.MoveColourIndex;
            GenerateKingMoves ();
            GenerateSlidingMoves (board.rooks[us], 0, 4);
            GenerateSlidingMoves (board.bishops[us], 4, 8);
            GenerateSlidingMoves (board.queens[us], 0, 8);
            GenerateKnightMoves ();
            GeneratePawnMoves ();

            List<Move> legal = new List<Move> (pseudoLegal.Count);
            int them = board.OpponentColourIndex;
            foreach (Move move in pseudoLegal) {
                // inSearch keeps these trial moves out of AllGameMoves and RemovedPieces and fires
                // no PieceRemoved.
                board.MakeMove (move, inSearch: true);
                // After MakeMove the side has flipped, so the mover's king is found through the
                // index saved as us before the loop. A king move is tested on its new square
                // because MakeMove updated KingSquare.
                if (!board.IsSquareAttacked (board.KingSquare[us], them)) {
                    legal.Add (move);
                }
                board.UnmakeMove (move, inSearch: true);
            }
            return legal;
        }

        void Add (int start, int target, int flag = Move.NoFlag)
        {
            // In captures-only mode a move is kept if its target holds a piece, or it is en
            // passant (empty target), or it is a promotion (flags 4 to 7); castling never gets
            // here in that mode.
            if (capturesOnly && board.Square[target] == Piece.None && flag != Move.EnPassantCaptureFlag && flag < Move.PromoteToQueenFlag) {
                return;
            }
            moves.Add (new Move (start, target, flag));
        }

        bool IsFriendly (int square) => Piece.IsColour (board.Square[square], board.MoveColour);

        void GenerateKingMoves ()
        {
            int kingSquare = board.KingSquare[board.MoveColourIndex];
            // King steps onto attacked squares are added too; the legality filter removes them
            // later.
            foreach (int target in PrecomputedMoveData.kingMoves[kingSquare]) {
                if (!IsFriendly (target)) {
                    Add (kingSquare, target);
                }
            }

            // Castling is not allowed out of check, and castling moves are quiet, so both of these
            // cases return before castling is tried.
            if (capturesOnly || board.IsInCheck ()) {
                return;
            }
            bool white = board.IsWhiteToMove;
            int them = board.OpponentColourIndex;
            // Squares 4 and 60 are e1 and e8; the rights alone are not relied on, so the king's
            // square and the rook on the corner are both checked.
            int homeSquare = white ? 4 : 60;
            if (kingSquare != homeSquare) {
                return;
            }
            int rook = Piece.MakePiece (Piece.Rook, board.MoveColour);
            // Kingside needs f and g empty and not attacked; IsInCheck above has already covered
            // the king's own square.
            if (board.CurrentGameState.HasKingsideCastleRight (white) && board.Square[homeSquare + 3] == rook
                && board.Square[homeSquare + 1] == Piece.None && board.Square[homeSquare + 2] == Piece.None
                && !board.IsSquareAttacked (homeSquare + 1, them) && !board.IsSquareAttacked (homeSquare + 2, them)) {
                Add (homeSquare, homeSquare + 2, Move.CastleFlag);
            }
            // The b-file square must be empty but may be attacked.
            if (board.CurrentGameState.HasQueensideCastleRight (white) && board.Square[homeSquare - 4] == rook
                && board.Square[homeSquare - 1] == Piece.None && board.Square[homeSquare - 2] == Piece.None && board.Square[homeSquare - 3] == Piece.None
                && !board.IsSquareAttacked (homeSquare - 1, them) && !board.IsSquareAttacked (homeSquare - 2, them)) {
                // Queenside tests d and c for attacks and d, c and b for emptiness; the king lands
                // on c, two squares toward the a-file.
                Add (homeSquare, homeSquare - 2, Move.CastleFlag);
            }
        }

        /// <summary>
        /// Uses directions from firstDirection up to but not including endDirection: 0 to 3 for
        /// rooks, 4 to 7 for bishops, 0 to 7 for queens. A ray stops before a friendly piece, and
        /// after an enemy piece, which is added as a capture.
        /// </summary>
        void GenerateSlidingMoves (PieceList pieces, int firstDirection, int endDirection)
        {
            for (int i = 0; i < pieces.Count; i++) {
                int start = pieces[i];
                for (int dir = firstDirection; dir < endDirection; dir++) {
                    for (int n = 1; n <= PrecomputedMoveData.numSquaresToEdge[start][dir]; n++) {
                        int target = start + PrecomputedMoveData.directionOffsets[dir] * n;
                        if (IsFriendly (target)) {
                            break;
                        }
                        Add (start, target);
                        if (board.Square[target] != Piece.None) {
                            break;
                        }
                    }
                }
            }
        }

        void GenerateKnightMoves ()
        {
            PieceList knights = board.knights[board.MoveColourIndex];
            for (int i = 0; i < knights.Count; i++) {
                int start = knights[i];
                foreach (int target in PrecomputedMoveData.knightMoves[start]) {
                    if (!IsFriendly (target)) {
                        Add (start, target);
                    }
                }
            }
        }

        void GeneratePawnMoves ()
        {
            bool white = board.IsWhiteToMove;
            PieceList pawns = board.pawns[board.MoveColourIndex];
            int forward = white ? 8 : -8;
            int startRank = white ? 1 : 6;
            int lastRankBeforePromotion = white ? 6 : 1;
            int epFile = board.CurrentGameState.enPassantFile;
            // The en passant square is on rank index 5 for white and 2 for black, the square the
            // enemy pawn passed; -1 means there is none.
            int epSquare = epFile < 0 ? -1 : BoardHelper.IndexFromCoord (epFile, white ? 5 : 2);

            for (int i = 0; i < pawns.Count; i++) {
                int start = pawns[i];
                int rank = BoardHelper.RankIndex (start);
                int file = BoardHelper.FileIndex (start);
                // A pawn on the rank before the last promotes on any forward or capturing move.
                bool promotes = rank == lastRankBeforePromotion;

                int oneUp = start + forward;
                if (board.Square[oneUp] == Piece.None) {
                    if (promotes) {
                        AddPromotions (start, oneUp);
                    } else {
                        Add (start, oneUp);
                        int twoUp = oneUp + forward;
                        // The double push needs both squares empty; nesting it under the one-step
                        // test covers the first square.
                        if (rank == startRank && board.Square[twoUp] == Piece.None) {
                            Add (start, twoUp, Move.PawnTwoUpFlag);
                        }
                    }
                }

                // side is -1 then +1; the file test stops a capture from wrapping to the far edge,
                // so a pawn on file a has no left capture.
                for (int side = -1; side <= 1; side += 2) {
                    if (file + side < 0 || file + side > 7) {
                        continue;
                    }
                    int target = oneUp + side;
                    if (Piece.IsColour (board.Square[target], board.OpponentColour)) {
                        if (promotes) {
                            AddPromotions (start, target);
                        } else {
                            Add (start, target);
                        }
                    } else if (target == epSquare) {
                        Add (start, target, Move.EnPassantCaptureFlag);
                    }
                }
            }
        }

        // Queen first: the promotion panel starts from the first move of the list.
        void AddPromotions (int start, int target)
        {
            Add (start, target, Move.PromoteToQueenFlag);
            Add (start, target, Move.PromoteToKnightFlag);
            Add (start, target, Move.PromoteToRookFlag);
            Add (start, target, Move.PromoteToBishopFlag);
        }
    }
}
