/*
 * Holds a chess position and plays and takes back moves on it. LoadPosition parses FEN text
 * through FenUtility and rebuilds every structure. MakeMove then updates together the square
 * array, the per-type piece lists, the king squares and a Zobrist key changed by XOR, and pushes a
 * GameState that UnmakeMove pops to restore rights, counters and the captured piece. Moves must be
 * unmade in reverse order, each with the same inSearch value it was made with, because both
 * methods share the state stack and the repetition history. IsSquareAttacked reads the squares and
 * king squares directly, for check tests here and for legality tests in the move generator.
 */
using System;
using System.Collections.Generic;

namespace Chess.Core
{
    /// <summary>
    /// The position: a piece code per square, piece lists per type and colour, and the history needed to
    /// unmake moves. Square stays null until the first LoadPosition.
    /// </summary>
    public sealed class Board
    {
        /// <summary>
        /// Colour indices select the per-colour entries of KingSquare and of each PieceList array.
        /// </summary>
        public const int WhiteIndex = 0;
        public const int BlackIndex = 1;

        /// <summary>
        /// Piece code per square index 0 to 63, Piece.None when empty; MovePiece and the capture
        /// and promotion steps keep it in step with the piece lists and KingSquare.
        /// </summary>
        public int[] Square;
        /// <summary>King square per colour index.</summary>
        public int[] KingSquare = new int[2];

        // Index 0 is white, 1 is black.
        public PieceList[] pawns;
        public PieceList[] knights;
        public PieceList[] bishops;
        public PieceList[] rooks;
        public PieceList[] queens;

        public bool IsWhiteToMove;
        public int MoveColour => IsWhiteToMove ? Piece.White : Piece.Black;
        public int OpponentColour => IsWhiteToMove ? Piece.Black : Piece.White;
        public int MoveColourIndex => IsWhiteToMove ? WhiteIndex : BlackIndex;
        public int OpponentColourIndex => IsWhiteToMove ? BlackIndex : WhiteIndex;

        /// <summary>Half-moves since the start of the game, counted from the FEN's move number.</summary>
        public int plyCount;
        /// <summary>
        /// Both read the top GameState, so they change with every MakeMove and UnmakeMove.
        /// </summary>
        public int FiftyMoveCounter => CurrentGameState.fiftyMoveCounter;
        public ulong ZobristKey => CurrentGameState.zobristKey;
        public GameState CurrentGameState { get; private set; }

        /// <summary>Moves made outside a search, in order.</summary>
        public List<Move> AllGameMoves = new List<Move> ();
        /// <summary>Position keys from the loaded position to the current one.</summary>
        public List<ulong> RepetitionPositionHistory = new List<ulong> ();

        /// <summary>
        /// Captures in game order, each tagged with the ply count after the capturing move;
        /// UnmakeMove drops the last entry only when that ply matches the move being undone.
        /// </summary>
        readonly List<RemovedPiece> removedPieces = new List<RemovedPiece> ();
        public IReadOnlyList<RemovedPiece> RemovedPieces => removedPieces;

        /// <summary>Raised after a capture outside a search, once RemovedPieces holds it.</summary>
        public event Action<PieceColour, PieceType> PieceRemoved;

        /// <summary>
        /// Holds one entry per position since LoadPosition, with CurrentGameState on top, so
        /// UnmakeMove can pop and then peek to get back the state from before the move.
        /// </summary>
        readonly Stack<GameState> gameStateHistory = new Stack<GameState> ();

        /// <summary>
        /// Replaces the whole position, and clears the histories so earlier moves cannot be unmade
        /// afterwards; bad text throws inside PositionFromFen before any board state is touched.
        /// </summary>
        public void LoadPosition (string fen)
        {
            FenUtility.PositionInfo position = FenUtility.PositionFromFen (fen);

            Square = new int[64];
            // List capacities allow for promotions: up to 8 pawns, 10 knights, bishops or rooks,
            // and 9 queens per side.
            pawns = new[] { new PieceList (8), new PieceList (8) };
            knights = new[] { new PieceList (10), new PieceList (10) };
            bishops = new[] { new PieceList (10), new PieceList (10) };
            rooks = new[] { new PieceList (10), new PieceList (10) };
            queens = new[] { new PieceList (9), new PieceList (9) };
            AllGameMoves.Clear ();
            RepetitionPositionHistory.Clear ();
            removedPieces.Clear ();
            gameStateHistory.Clear ();

            for (int square = 0; square < 64; square++) {
                int piece = position.squares[square];
                Square[square] = piece;
                if (piece == Piece.None) {
                    continue;
                }
                // Kings go to KingSquare only; every other piece is entered in the list for its
                // type and colour.
                if (Piece.PieceType (piece) == Piece.King) {
                    KingSquare[Piece.ColourIndex (piece)] = square;
                } else {
                    GetPieceList (Piece.PieceType (piece), Piece.ColourIndex (piece)).AddPieceAtSquare (square);
                }
            }

            IsWhiteToMove = position.whiteToMove;
            // Converts the FEN full-move number to half-moves: move 5 with black to move gives
            // (5-1)*2+1 = 9 plies.
            plyCount = (position.moveCount - 1) * 2 + (IsWhiteToMove ? 0 : 1);
            CurrentGameState = new GameState (Piece.None, position.epFile, position.castlingRights, position.fiftyMovePlyCount, 0);
            CurrentGameState = new GameState (Piece.None, position.epFile, position.castlingRights, position.fiftyMovePlyCount, Zobrist.CalculateZobristKey (this));
            // The loaded position becomes the bottom state and the first repetition key, so with n
            // moves on the board each history holds n+1 entries.
            gameStateHistory.Push (CurrentGameState);
            RepetitionPositionHistory.Add (ZobristKey);
        }

        /// <summary>
        /// Returns null for kings and empty codes, since kings are kept in KingSquare instead of a
        /// list.
        /// </summary>
        public PieceList GetPieceList (int pieceType, int colourIndex)
        {
            switch (pieceType) {
                case Piece.Pawn: return pawns[colourIndex];
                case Piece.Knight: return knights[colourIndex];
                case Piece.Bishop: return bishops[colourIndex];
                case Piece.Rook: return rooks[colourIndex];
                case Piece.Queen: return queens[colourIndex];
                default: return null;
            }
        }

        /// <summary>
        /// Plays a move, legal or not checked here. Inside a search (inSearch) the game record
        /// (AllGameMoves, RemovedPieces, PieceRemoved) is left alone.
        /// </summary>
        public void MakeMove (Move move, bool inSearch = false)
        {
            int startSquare = move.StartSquare;
            int targetSquare = move.TargetSquare;
            int flag = move.MoveFlag;
            bool isEnPassant = flag == Move.EnPassantCaptureFlag;

            int us = MoveColourIndex;
            int them = OpponentColourIndex;
            int movedPiece = Square[startSquare];
            int movedPieceType = Piece.PieceType (movedPiece);
            // An en passant capture lands on an empty square, so the captured pawn is built from
            // the opponent's colour instead of read from the target.
            int capturedPiece = isEnPassant ? Piece.MakePiece (Piece.Pawn, OpponentColour) : Square[targetSquare];
            int capturedPieceType = Piece.PieceType (capturedPiece);

            GameState previous = CurrentGameState;
            int castlingRights = previous.castlingRights;
            // An en passant chance lapses after one move; only a two-square pawn push below sets a
            // file again.
            int enPassantFile = -1;
            ulong key = previous.zobristKey;

            // The captured piece leaves first, so its list entry is found by its square.
            if (capturedPieceType != Piece.None) {
                // For en passant the taken pawn sits one rank behind the target from the mover's
                // side: white moving to 43 (d6) takes the pawn on 35 (d5).
                int captureSquare = isEnPassant ? targetSquare + (IsWhiteToMove ? -8 : 8) : targetSquare;
                GetPieceList (capturedPieceType, them).RemovePieceAtSquare (captureSquare);
                Square[captureSquare] = Piece.None;
                key ^= Zobrist.piecesArray[capturedPiece, captureSquare];
            }

            // MovePiece updates the square array and the piece list or king square; a promoting
            // pawn is moved as a pawn here and swapped for its new piece below.
            MovePiece (movedPiece, startSquare, targetSquare);
            key ^= Zobrist.piecesArray[movedPiece, startSquare] ^ Zobrist.piecesArray[movedPiece, targetSquare];

            if (movedPieceType == Piece.King) {
                // Any king move clears both of the mover's rights: white keeps only bits 4 and 8
                // (0b1100), black only bits 1 and 2.
                castlingRights &= IsWhiteToMove ? 0b1100 : 0b0011;
                if (flag == Move.CastleFlag) {
                    // Castling is a two-file king move; a target on file 6 (g) is kingside with
                    // the rook going h to f, otherwise the target is c and the rook goes a to d.
                    bool kingside = BoardHelper.FileIndex (targetSquare) == 6;
                    int rookStart = kingside ? targetSquare + 1 : targetSquare - 2;
                    int rookTarget = kingside ? targetSquare - 1 : targetSquare + 1;
                    int rook = Square[rookStart];
                    MovePiece (rook, rookStart, rookTarget);
                    key ^= Zobrist.piecesArray[rook, rookStart] ^ Zobrist.piecesArray[rook, rookTarget];
                }
            }

            // The pawn already stands on the target, so it is taken out of the pawn list and out
            // of the key, and the chosen piece is put in its place in both.
            if (move.IsPromotion) {
                int promotedPiece = Piece.MakePiece (move.PromotionPieceType, MoveColour);
                pawns[us].RemovePieceAtSquare (targetSquare);
                GetPieceList (move.PromotionPieceType, us).AddPieceAtSquare (targetSquare);
                Square[targetSquare] = promotedPiece;
                key ^= Zobrist.piecesArray[movedPiece, targetSquare] ^ Zobrist.piecesArray[promotedPiece, targetSquare];
            }

            if (flag == Move.PawnTwoUpFlag) {
                // Only the file is stored; FenUtility and MoveGenerator rebuild the square from it
                // and the side to move.
                enPassantFile = BoardHelper.FileIndex (startSquare);
            }

            // A rook leaving or taken on its corner ends that side's right.
            castlingRights &= CastlingMaskForSquare (startSquare) & CastlingMaskForSquare (targetSquare);

            key ^= Zobrist.sideToMove;
            // Index +1 maps "no file" (-1) to slot 0, so the old and new en passant terms can be
            // XORed without a branch.
            key ^= Zobrist.enPassantFile[previous.enPassantFile + 1] ^ Zobrist.enPassantFile[enPassantFile + 1];
            // When the rights did not change, the two XORed terms are equal and cancel, leaving
            // the key as it was.
            key ^= Zobrist.castlingRights[previous.castlingRights] ^ Zobrist.castlingRights[castlingRights];

            // A pawn move or any capture resets the counter to 0; any other move adds one to the
            // previous value.
            int fiftyMoveCounter = movedPieceType == Piece.Pawn || capturedPieceType != Piece.None ? 0 : previous.fiftyMoveCounter + 1;

            // The side flips only after the rights, castling and key steps, which use
            // IsWhiteToMove as the mover's colour.
            IsWhiteToMove = !IsWhiteToMove;
            plyCount++;
            CurrentGameState = new GameState (capturedPieceType, enPassantFile, castlingRights, fiftyMoveCounter, key);
            gameStateHistory.Push (CurrentGameState);
            RepetitionPositionHistory.Add (key);

            if (!inSearch) {
                AllGameMoves.Add (move);
                if (capturedPieceType != Piece.None) {
                    // The capture is logged with the ply count after the increment, so a capture
                    // made as ply 11 records 11, the value UnmakeMove compares against.
                    RemovedPiece removed = new RemovedPiece (plyCount, capturedPiece);
                    removedPieces.Add (removed);
                    PieceRemoved?.Invoke (removed.pieceColour, removed.pieceType);
                }
            }
        }

        /// <summary>Takes back the last move made; inSearch must match the MakeMove call.</summary>
        public void UnmakeMove (Move move, bool inSearch = false)
        {
            // Flipping back first makes MoveColour and MoveColourIndex refer to the side that made
            // the move, which every step below relies on.
            IsWhiteToMove = !IsWhiteToMove;
            int us = MoveColourIndex;
            int them = OpponentColourIndex;
            int startSquare = move.StartSquare;
            int targetSquare = move.TargetSquare;
            int flag = move.MoveFlag;
            // Read before the stack is popped, because the captured type lives in the state pushed
            // by the move being undone.
            int capturedPieceType = CurrentGameState.capturedPieceType;

            // The promoted piece turns back into a pawn on the target first, so the MovePiece call
            // below moves a pawn back to its start.
            if (move.IsPromotion) {
                GetPieceList (move.PromotionPieceType, us).RemovePieceAtSquare (targetSquare);
                pawns[us].AddPieceAtSquare (targetSquare);
                Square[targetSquare] = Piece.MakePiece (Piece.Pawn, MoveColour);
            }

            MovePiece (Square[targetSquare], targetSquare, startSquare);

            if (capturedPieceType != Piece.None) {
                int captureSquare = flag == Move.EnPassantCaptureFlag ? targetSquare + (IsWhiteToMove ? -8 : 8) : targetSquare;
                // The captured piece is rebuilt from its type and the opponent's colour; for en
                // passant it returns beside the target, and the target stays empty.
                Square[captureSquare] = Piece.MakePiece (capturedPieceType, OpponentColour);
                GetPieceList (capturedPieceType, them).AddPieceAtSquare (captureSquare);
            }

            if (flag == Move.CastleFlag) {
                bool kingside = BoardHelper.FileIndex (targetSquare) == 6;
                int rookStart = kingside ? targetSquare + 1 : targetSquare - 2;
                int rookTarget = kingside ? targetSquare - 1 : targetSquare + 1;
                // The rook goes back from f to h or from d to a, using the same squares as
                // MakeMove.
                MovePiece (Square[rookTarget], rookTarget, rookStart);
            }

            gameStateHistory.Pop ();
            CurrentGameState = gameStateHistory.Peek ();
            RepetitionPositionHistory.RemoveAt (RepetitionPositionHistory.Count - 1);
            plyCount--;

            if (!inSearch) {
                AllGameMoves.RemoveAt (AllGameMoves.Count - 1);
                // Only a capture made by this very ply is removed: its ply was recorded after
                // MakeMove's increment, so it equals plyCount + 1 once plyCount is decremented
                // here.
                if (removedPieces.Count > 0 && removedPieces[removedPieces.Count - 1].ply == plyCount + 1) {
                    removedPieces.RemoveAt (removedPieces.Count - 1);
                }
            }
        }

        public bool IsInCheck ()
        {
            return IsSquareAttacked (KingSquare[MoveColourIndex], OpponentColourIndex);
        }

        /// <summary>True if a piece of the given colour attacks the square.</summary>
        public bool IsSquareAttacked (int square, int attackerColourIndex)
        {
            int attackerColour = attackerColourIndex == WhiteIndex ? Piece.White : Piece.Black;
            int file = BoardHelper.FileIndex (square);

            // Pawns: a white pawn attacks one rank up, so it stands one rank below the square.
            int pawnRankOffset = attackerColourIndex == WhiteIndex ? -8 : 8;
            int pawn = Piece.MakePiece (Piece.Pawn, attackerColour);
            // The file tests keep the diagonal from wrapping across the board edge: a square on
            // file a has no pawn attacker to its left. IsPieceAt also rejects indexes above or
            // below the board.
            if (file > 0 && IsPieceAt (square + pawnRankOffset - 1, pawn)) return true;
            if (file < 7 && IsPieceAt (square + pawnRankOffset + 1, pawn)) return true;

            int knight = Piece.MakePiece (Piece.Knight, attackerColour);
            // Knight moves are symmetric, so any knight attacking the square stands on a square a
            // knight could reach from it.
            foreach (int from in PrecomputedMoveData.knightMoves[square]) {
                if (Square[from] == knight) return true;
            }
            // The attacking king counts when its square is one of the king steps from the target
            // square.
            if (Array.IndexOf (PrecomputedMoveData.kingMoves[square], KingSquare[attackerColourIndex]) >= 0) {
                return true;
            }

            // Directions 0 to 3 are rook lines and 4 to 7 bishop lines, as in MoveGenerator; each
            // ray stops at its first piece, which attacks only if it has the attacker's colour and
            // slides along that kind of line.
            for (int dir = 0; dir < 8; dir++) {
                for (int n = 1; n <= PrecomputedMoveData.numSquaresToEdge[square][dir]; n++) {
                    int piece = Square[square + PrecomputedMoveData.directionOffsets[dir] * n];
                    if (piece == Piece.None) {
                        continue;
                    }
                    if (Piece.IsColour (piece, attackerColour) && (dir < 4 ? Piece.IsOrthogonalSlider (piece) : Piece.IsDiagonalSlider (piece))) {
                        return true;
                    }
                    break;
                }
            }
            return false;
        }

        bool IsPieceAt (int square, int piece) => square >= 0 && square < 64 && Square[square] == piece;

        /// <summary>
        /// Kings move through KingSquare instead of a list entry; the target square is overwritten,
        /// so a piece captured there must already be out of its list.
        /// </summary>
        void MovePiece (int piece, int startSquare, int targetSquare)
        {
            int pieceType = Piece.PieceType (piece);
            if (pieceType == Piece.King) {
                KingSquare[Piece.ColourIndex (piece)] = targetSquare;
            } else {
                GetPieceList (pieceType, Piece.ColourIndex (piece)).MovePiece (startSquare, targetSquare);
            }
            Square[startSquare] = Piece.None;
            Square[targetSquare] = piece;
        }

        /// <summary>
        /// Returns a mask clearing the right tied to a rook corner; MakeMove ANDs the masks of both
        /// the start and the target squares, which covers a rook leaving its corner and a rook
        /// captured on it. Any other square gives 0b1111 and keeps every right.
        /// </summary>
        static int CastlingMaskForSquare (int square)
        {
            switch (square) {
                case 0: return GameState.ClearWhiteQueensideMask;
                case 7: return GameState.ClearWhiteKingsideMask;
                case 56: return GameState.ClearBlackQueensideMask;
                case 63: return GameState.ClearBlackKingsideMask;
                default: return 0b1111;
            }
        }
    }
}
