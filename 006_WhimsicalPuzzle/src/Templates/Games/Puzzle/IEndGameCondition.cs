namespace Templates.Games.Puzzle
{
    /// <summary>
    /// Tells whether the game on a board is over.
    /// </summary>
    public interface IEndGameCondition
    {
        bool IsTrue(BoardManager board);
    }
}
