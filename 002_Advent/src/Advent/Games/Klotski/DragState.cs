namespace Advent.Games.Klotski
{
    /// <summary>
    /// Whether a block follows the pointer (set on pointer down, cleared on pointer up).
    /// </summary>
    public enum DragState
    {
        none,
        dragging
    }
}
