namespace Advent.Core
{
    /// <summary>
    /// An easter egg with states that a click steps through (a light on, off, twinkling). The state
    /// is saved per user and applied again when the scene opens.
    /// </summary>
    public interface IAdventEEToggle
    {
        /// <summary>
        /// Plays the click and returns the new state, the value to save.
        /// </summary>
        int playEE();

        /// <summary>
        /// Shows a state at once, without animation or sound (restoring a saved state).
        /// </summary>
        void applyCurrentState(int apply);
    }
}
