/*
 * Lifecycle contracts pairing Initialize with Dispose, one taking a typed setup argument.
 */
namespace Templates.Games
{
    public interface IManager
    {
        void Initialize();
        void Dispose();
    }
    
    public interface IManager<T>
    {
        void Initialize(T dto);
        void Dispose();
    }
}
