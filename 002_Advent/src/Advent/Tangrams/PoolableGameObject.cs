using UnityEngine;

namespace Advent.Tangrams
{
	/// <summary>
	/// Base IPoolable component; Init must run before ReturnToPool, since that uses pool.
	/// </summary>
	public class PoolableGameObject : MonoBehaviour, IPoolable 
	{
		protected ObjectPool pool; // Reference to the pool itself.
		private bool insidePool = false; // Prevent the object from repeatidly getting added to the pool.

        public static System.Action<IPoolable> ReturnedToPool;

        public ObjectPool Pool { get { return pool; } }

		public virtual IPoolable GetInstance()
		{
			gameObject.SetActive(true);
			insidePool = false;
			return this; // You can return any object here if you need to.
		}

		public virtual void Init(ObjectPool pool)
		{
			this.pool = pool;
		}

		public virtual void ResetPoolableObject()
		{
			// Overwrite this function with anything extra that is needed when returning to pool.
		}

		public virtual void ReturnToPool()
		{
			// A second ReturnToPool would push the same object twice and hand it out to two
			// callers.
			if (insidePool)
			{
				return;
			}

			ResetPoolableObject();
			// Pushed before the reparent and deactivate below, so listeners of ReturnedToPool see
			// a fully parked object.
			pool.ReturnToPool(this);
			transform.SetParent(pool.storageTransform, false);
			gameObject.SetActive(false);
			insidePool = true;
            ReturnedToPool?.Invoke(this as IPoolable);
        }
	}
}
