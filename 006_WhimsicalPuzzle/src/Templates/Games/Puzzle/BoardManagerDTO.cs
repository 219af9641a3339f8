using Advent.Core;

namespace Templates.Games.Puzzle
{
    public class BoardManagerDTO
    {
        public GameTypeAssetsDTO GameTypeSelected;
        public EventManager EventManager;
    }
}
