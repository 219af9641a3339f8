/*
 * Keeps a stack of pooled instances cloned from one template, filled up front and grown on demand.
 * Each instance is given this pool through Init and is pushed back onto the stack through its own
 * ReturnToPool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    [System.Serializable]
	public class ObjectPool
	{
		public GameObject template;
		public int startingAmount;

		[HideInInspector] public Transform storageTransform;

		private Stack<IPoolable> objectPool = new Stack<IPoolable>();

		public void FillPoolWithInitialObjects()
		{
			// The template must carry an IPoolable component, or no instances are created.
			if (template.GetComponent<IPoolable>() == null)
			{
				Debug.LogError("This object cannot be pooled.");
				return;
			}
			for (int i = 0; i < startingAmount; i++)
			{
				CreatePoolableInstance();
			}
			// Hides the template itself so only its clones appear.
			template.SetActive(false);
		}

		private void CreatePoolableInstance()
		{
			GameObject go = GameObject.Instantiate(template, storageTransform);
			IPoolable poolable = go.GetComponent<IPoolable>();
			// The instance gets this pool before ReturnToPool, so that call can push it onto the
			// stack, as PoolableGameObject does.
			poolable.Init(this);
			poolable.ReturnToPool();
		}

		public IPoolable GetInstanceFromPool()
		{
			// An empty pool makes one new instance, which lands on the stack and is popped at
			// once.
			if (objectPool.Count <= 0) {
				CreatePoolableInstance();
			}
			IPoolable poolable = objectPool.Pop();
			poolable.GetInstance();
			return poolable;
		}

		public void ReturnToPool(IPoolable obj)
		{
			objectPool.Push(obj);
		}
	}
}
