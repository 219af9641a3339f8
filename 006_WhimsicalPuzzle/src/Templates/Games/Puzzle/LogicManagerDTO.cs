/*
 * Holds the board that LogicManager places dropped pieces on, and the chosen puzzle's assets.
 */
namespace Templates.Games.Puzzle
{
    public class LogicManagerDTO
    {
        /// <summary>
        /// If this is null when a drag ends, the logic manager stops listening.
        /// </summary>
        public BoardManager BoardManager;
        public GameTypeAssetsDTO GameTypeSelected;
    }
}
