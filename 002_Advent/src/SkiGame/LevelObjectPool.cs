using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SkiGame
{
    /// <summary>
    /// Stack-based pool of template instances. Instances add themselves to the stack through
    /// ReturnToPool.
    /// </summary>
    [System.Serializable]
    public class LevelObjectPool
    {
        public GameObject template;
        public int startingAmount;
        [HideInInspector]
        public Transform storageTransform;
        private Stack<IPoolable> objectPool = new Stack<IPoolable>();

        /// <summary>
        /// Make "startingAmount" instances of the template and store them in the pool stack.
        /// </summary>
        public void FillPoolWithInitialObjects()
        {
            // Templates without an IPoolable are not pooled.
            if (template.GetComponent<IPoolable>() == null)
            {
                return;
            }
            for (int i = 0; i < startingAmount; i++)
            {
                CreatePoolableInstance();
            }
            // The template is deactivated after the copies are made, so the copies keep its prior
            // active state.
            template.SetActive(false);
        }

        /// <summary>
        /// Create an instance of "template" and store it in the pool stack.
        /// </summary>
        private void CreatePoolableInstance()
        {
            GameObject newInstance = UnityEngine.Object.Instantiate(template, storageTransform);
            IPoolable poolScript = newInstance.GetComponent<IPoolable>();
            poolScript.Init(this);
            // This relies on the instance's ReturnToPool pushing it back onto this stack, which is
            // the only way objects enter the pool.
            poolScript.ReturnToPool();
        }

        /// <summary>
        /// Remove an instance from the stack and return it.
        /// </summary>
        /// <returns> The IPoolable of an instance of "template". Should not be null.</returns>
        public IPoolable GetInstanceFromPool()
        {
            if (objectPool.Count <= 0)
            {
                // Grows on demand, then pops the instance that was just pushed.
                CreatePoolableInstance();
            }
            IPoolable instance = objectPool.Pop();
            instance.GetInstance();
            return instance;
        }

        /// <summary>
        /// Place the object back in the stack to be used again in the future.
        /// </summary>
        /// <param name="obj"> The object that is returning to its pool.</param>
        public void ReturnToPool(IPoolable obj)
        {
            objectPool.Push(obj);
        }
    }
}
