/*
 * Keeps one object pool per piece key and hands out pieces by key, each with sprites assigned.
 * Awake gives every pool the shared storage transform and then prefills it. GetTanFromPool finds
 * the first pool whose name equals the key and takes an instance from it. The three triangle keys
 * take sprites in turn from a shared counter, and all other keys take random sprites. A piece that
 * is flipped is flipped back before it is returned, and an unknown key logs a warning and yields
 * null.
 */
using System;
using UnityEngine;

namespace Advent.Tangrams {
    public class TanPoolManager : MonoBehaviour {
        public NamedObjectPools[] pools;

        public Transform tanStorage;

        [Serializable]
        public class NamedObjectPools {
            /// <summary>
            /// Lookup key matched exactly by GetTanFromPool, e.g. "TRI_S".
            /// </summary>
            public string name;
            public ObjectPool pool;

            /// <summary>
            /// Collection of randomized sprite assets which can be used as the main sprite of any Tan from this pool.
            /// </summary>
            public Sprite[] mainSprites;

            /// <summary>
            /// Collection of randomized sprite assets which can be used as the preview sprite of any Tan from this pool.
            /// </summary>
            public Sprite[] previewSprites;

            /// <summary>
            /// Picks uniformly over the whole array, because the int overload of Random.Range
            /// excludes its upper bound; returns null when no sprites are set.
            /// </summary>
            public Sprite GetRandomMainSprite() {
                if(mainSprites == null || mainSprites.Length == 0) {
                    return null;
                }

                return mainSprites[UnityEngine.Random.Range(0, mainSprites.Length)];
            }

            public Sprite GetRandomPreviewSprite() {
                if(previewSprites == null || previewSprites.Length == 0) {
                    return null;
                }

                return previewSprites[UnityEngine.Random.Range(0, previewSprites.Length)];
            }

            public Sprite GetMainSprite(int index) {
                if (mainSprites == null || mainSprites.Length == 0) {
                    return null;
                }

                // Wraps the index so a growing counter cycles through the array, e.g. index 5 over
                // 2 sprites gives 5 % 2 = 1.
                return mainSprites[index % mainSprites.Length];
            }

            public Sprite GetPreviewSprite(int index) {
                if (previewSprites == null || previewSprites.Length == 0) {
                    return null;
                }

                return previewSprites[index % previewSprites.Length];
            }
        }

        /// <summary>
        /// One counter is shared by all three triangle keys, so a TRI_S then a TRI_M spawn use
        /// index 0 and index 1 of their own pools' arrays.
        /// </summary>
        private int triangleSpriteIndex;

        private void Awake() {
            for (int i = 0; i < pools.Length; i++) {
                // The storage transform is assigned before the pool is filled.
                pools[i].pool.storageTransform = tanStorage;
                pools[i].pool.FillPoolWithInitialObjects();
            }
        }

        public Tan GetTanFromPool(string key) {
            foreach(var tanPool in pools) {
                if(tanPool.name != key) {
                    continue;
                }

                Tan tan = (Tan)tanPool.pool.GetInstanceFromPool();
                // Assign sprite either sequentially or randomized from matching sprite lists
                bool isPlayingTriangle = key == "TRI_S" || key == "TRI_M" || key == "TRI_L";
                // The -1 is never used, because non-triangle keys take the random getters instead.
                int index = isPlayingTriangle ? triangleSpriteIndex++ : -1;
                Sprite mainSprite = isPlayingTriangle ? tanPool.GetMainSprite(index) : tanPool.GetRandomMainSprite();
                Sprite prevSprite = isPlayingTriangle ? tanPool.GetPreviewSprite(index) : tanPool.GetRandomPreviewSprite();
                tan.SetSprites(mainSprite, prevSprite);

                // Pooled pieces can keep their flipped state, so one Flip returns them unflipped
                // and every spawn starts from the same orientation.
                if (tan.Flipped) {
                    tan.Flip();
                }

                return tan;
            }

            Debug.LogWarning($"No tan pool found for key '{key}'.");
            return null;
        }
    }
}
