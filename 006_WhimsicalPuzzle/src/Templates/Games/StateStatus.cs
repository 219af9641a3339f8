/*
 * Two-value flag telling whether a state is running or not.
 */
namespace Templates.Games
{
    public enum StateStatus
    {
        NotRunning,
        Running
    }
}
