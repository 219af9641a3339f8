/*
 * A theme asset, created from the Chess/Piece Theme menu, holding six sprites per colour.
 * GetPieceSprite picks the colour set with Piece.IsWhite and the sprite with Piece.PieceType.
 */
using System;
using Chess.Core;
using UnityEngine;

namespace Chess.UI
{
    /// <summary>The sprite of each piece, per colour.</summary>
    [CreateAssetMenu (menuName = "Chess/Piece Theme")]
    public class PieceTheme : ScriptableObject
    {
        public PieceSprites whitePieces;
        public PieceSprites blackPieces;

        /// <summary>Null for an empty square.</summary>
        public Sprite GetPieceSprite (int piece)
        {
            // Any piece that is not white uses blackPieces.
            PieceSprites sprites = Piece.IsWhite (piece) ? whitePieces : blackPieces;
            switch (Piece.PieceType (piece)) {
                case Piece.Pawn: return sprites.pawn;
                case Piece.Knight: return sprites.knight;
                case Piece.Bishop: return sprites.bishop;
                case Piece.Rook: return sprites.rook;
                case Piece.Queen: return sprites.queen;
                case Piece.King: return sprites.king;
                default: return null;
            }
        }

        /// <summary>
        /// Serializable so the nested sprite fields appear in the inspector and are saved with the
        /// asset.
        /// </summary>
        [Serializable]
        public class PieceSprites
        {
            public Sprite pawn, knight, bishop, rook, queen, king;
        }
    }
}
