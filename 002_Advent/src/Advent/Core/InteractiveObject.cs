namespace Advent.Core
{
    /// <summary>
    /// Marks an object of the homebase that the player can interact with.
    /// </summary>
    public interface InteractiveObject
    {
    }
}
