using UnityEngine;

namespace Templates.Games.Puzzle
{
    /// <summary>
    /// A place on the board where a piece belongs; it keeps the piece put on it.
    /// </summary>
    public class BoardSlotController : MonoBehaviour
    {
        public PuzzlePieceController AssignedPuzzlePiece { get; private set; }

        public void AssignPuzzlePiece(PuzzlePieceController puzzlePiece)
        {
            AssignedPuzzlePiece = puzzlePiece;
        }
    }
}
