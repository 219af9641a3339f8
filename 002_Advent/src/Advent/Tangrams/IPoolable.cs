namespace Advent.Tangrams
{
    /// <summary>
    /// A component that an ObjectPool can hand out and take back; the pool finds it on its
    /// template with GetComponent.
    /// </summary>
    public interface IPoolable
    {
        /// <summary>Called as the object leaves the pool; returns what the caller receives.</summary>
        IPoolable GetInstance();

        /// <summary>Called once after the object is created, before its first ReturnToPool.</summary>
        void Init(ObjectPool pool);

        /// <summary>Clears per-use state as the object goes back to the pool.</summary>
        void ResetPoolableObject();

        void ReturnToPool();
    }
}
