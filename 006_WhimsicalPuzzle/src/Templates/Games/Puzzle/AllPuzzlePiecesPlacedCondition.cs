namespace Templates.Games.Puzzle
{
    /// <summary>
    /// The puzzle is over when the board says every piece is placed.
    /// </summary>
    public class AllPuzzlePiecesPlacedCondition : IEndGameCondition
    {
        public bool IsTrue(BoardManager board)
        {
            return board.AreAllPuzzlePiecesPlaced();
        }
    }
}
