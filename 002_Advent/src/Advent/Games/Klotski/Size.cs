namespace Advent.Games.Klotski
{
    /// <summary>
    /// Block art size: Short for two cells, Long for three (BlockController.SetLength).
    /// </summary>
    public enum Size
    {
        Short = 0,
        Long = 1
    }
}
