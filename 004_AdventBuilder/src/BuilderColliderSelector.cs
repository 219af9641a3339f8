/*
 * At start, enables only the collider object that matches the current builder's index, after
 * checking that a BuilderInteractionManager on the same object links a BuilderManager with an
 * index set.
 */
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderColliderSelector : MonoBehaviour
    {
        public GameObject[] colliders;

        public virtual void Start()
        {
            var bim = GetComponent<BuilderInteractionManager>();
            if (bim == null) {
                throw new System.ArgumentNullException("No BuilderInteractionManager found!");
            }
            var bm = bim.builderManager;
            if (bm == null) {
                throw new System.ArgumentNullException("No BuilderManager found!");
            }
            if (bm.builderIndex == -1) {
                throw new System.ArgumentException("BuilderIndex invalid!");
            }

            // The index is one-based: builderIndex 2 activates colliders[1] and deactivates the
            // rest, while an index beyond the array leaves all of them off.
            for (int i = 0 ; i < colliders.Length ; i++) {
                colliders[i].SetActive(bm.builderIndex == i + 1);
            }
        }
    }
}
