namespace SolitaireEngine
{
    /// <summary>
    /// Header of a game file: its "game:" type, which picks the game class.
    /// </summary>
    public class GameInfo
    {
        public string type = "";
    }
}
