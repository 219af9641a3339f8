/*
 * Declares a two-value running status and two manager contracts, one initialized with a typed
 * argument.
 */
namespace Templates.Games
{
public enum StateStatus
{
    NotRunning,
    Running
}
public interface IManager<T>
{
    void Initialize(T dto);
    void Dispose();
}
    public interface IManager
    {
        void Initialize();
        void Dispose();
    }
}
