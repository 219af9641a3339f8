/*
 * Owns the pools of level objects and resolves an object key to a pool entry. Awake gives each
 * configured pool the shared storage transform and pre-fills it, and Start builds an extra pool of
 * empty level scroller objects. GetPoolEntryByName tries a random substitution first, then a
 * case-insensitive name match, and falls back to the entry named ERROR.
 */
using UnityEngine;

namespace SkiGame
{
    public class LevelObjectManager : MonoBehaviour
    {
        [System.Serializable]
        public class PoolEntry
        {
            public string name;
            public LevelObjectPool pool;
            public float weight;
        }

        [System.Serializable]
        public class PoolSubstitution
        {
            public string[] names;
            /// <summary>
            /// For each key listed in names, one of these keys is picked at random on every lookup.
            /// </summary>
            public string[] subtituteKeys;
        }

        public PoolEntry[] poolEntries;
        public PoolSubstitution[] poolSubstitutions;
        public Transform storageTransform;
        [HideInInspector]
        public LevelObjectPool levelScrollerPool;
        public LevelDesigner levelDesigner;

        void Awake()
        {
            // Falls back to a LevelDesigner on the same GameObject when none is assigned in the
            // inspector.
            if(!levelDesigner)
            {
                levelDesigner = GetComponent<LevelDesigner>();
            }
            foreach(PoolEntry entry in poolEntries) {
                entry.pool.storageTransform = storageTransform;
                entry.pool.FillPoolWithInitialObjects();
            }

            GetPoolEntryByName("ERROR");
        }

        void Start()
        {
            levelScrollerPool = new LevelObjectPool();
            // Reads SkiGameController.instance, so the controller has to be set up before this
            // Start runs; scroller instances are stored under the controller's parent transform.
            levelScrollerPool.storageTransform = SkiGameController.instance.gameObject.transform.parent;
            // The template is a new scene object with a PoolableEmpty component, placed under
            // storageTransform; FillPoolWithInitialObjects deactivates it after creating the
            // instances.
            levelScrollerPool.template = new GameObject("Level Scroller", typeof(PoolableEmpty));
            levelScrollerPool.template.transform.parent = storageTransform;
            levelScrollerPool.FillPoolWithInitialObjects();
        }

        public PoolEntry GetPoolEntryByName(string name)
        {
            PoolEntry resultEntry = null;
            PoolEntry errorEntry = null;
            // Substitution is tried first; if the drawn substitute key has no entry, the lookup
            // continues with the original name.
            if (TryGetSubstituteEntry(name, out resultEntry))
            {
                return resultEntry;
            }
            foreach (LevelObjectManager.PoolEntry entry in poolEntries)
            {
                // A name with no match makes the loop run to the end, so the ERROR entry is found
                // whenever it exists; the result is null when neither the name nor ERROR has an
                // entry.
                if (entry.name.ToUpperInvariant() == "ERROR")
                {
                    errorEntry = entry;
                }
                if (entry.name.ToUpperInvariant() == name.ToUpperInvariant())
                {
                    resultEntry = entry;
                    break;
                }
            }
            if (resultEntry == null)
            {
                return errorEntry;
            }
            return resultEntry;
        }

        private bool TryGetSubstituteEntry(string name, out PoolEntry resultEntry)
        {
            resultEntry = null;
            string substituteKey;
            if (TryGetSubstituteKey(name, out substituteKey))
            {
                foreach (PoolEntry entry in poolEntries)
                {
                    if (entry.name.ToUpperInvariant() == substituteKey.ToUpperInvariant())
                    {
                        resultEntry = entry;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool TryGetSubstituteKey(string oldName, out string substituteKey)
        {
            foreach (PoolSubstitution substitution in poolSubstitutions)
            {
                foreach (string substitutionName in substitution.names)
                {
                    if (string.Equals(substitutionName, oldName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        // The int Random.Range excludes its maximum, so every index from 0 to
                        // Length - 1 can be chosen; the first substitution that lists the name
                        // wins.
                        substituteKey = substitution.subtituteKeys[UnityEngine.Random.Range(0, substitution.subtituteKeys.Length)];
                        return true;
                    }
                }
            }
            substituteKey = null;
            return false;
        }

        void Update()
        {

        }

        /// <summary>
        /// Reverse lookup by reference; returns null for a pool that is not among poolEntries.
        /// </summary>
        public string GetNameFromPool(LevelObjectPool pool)
        {
            foreach (PoolEntry entry in poolEntries)
            {
                if (entry.pool == pool)
                {
                    return entry.name;
                }
            }
            return null;
        }
    }
}
