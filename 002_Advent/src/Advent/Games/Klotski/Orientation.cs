namespace Advent.Games.Klotski
{
    /// <summary>
    /// The axis a block lies and slides along.
    /// </summary>
    public enum Orientation
    {
        horizontal,
        vertical
    }
}
