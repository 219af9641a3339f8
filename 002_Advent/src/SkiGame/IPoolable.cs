namespace SkiGame
{
    /// <summary>
    /// A pooled level object. LevelObjectPool finds it on the template's GameObject, hands it its
    /// pool once, and takes it back when the object returns itself.
    /// </summary>
    public interface IPoolable
    {
        /// <summary>Called as the object leaves the pool; activates it.</summary>
        IPoolable GetInstance();
        void Init(LevelObjectPool pool);
        void ResetPoolableObject();
        /// <summary>Deactivates the object and pushes it back onto its pool's stack.</summary>
        void ReturnToPool();
    }
}
