namespace Advent.Core
{
    /// <summary>
    /// An easter egg that plays something when clicked and keeps no state of its own.
    /// </summary>
    public interface IAdventEEClickToPlay
    {
        void playEE();
    }
}
