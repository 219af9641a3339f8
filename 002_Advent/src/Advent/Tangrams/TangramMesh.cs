/*
 * Pooled holder for one polygon's renderers; resetting it drops its mesh and clears its line
 * points before reuse.
 */
using UnityEngine;

namespace Advent.Tangrams {
    public class TangramMesh : PoolableGameObject {
        public MeshFilter meshFilter;
        public MeshRenderer meshRenderer;
        public LineRenderer lineRenderer;

        /// <summary>
        /// Each reference is checked first, so entries without a filter or line renderer still
        /// reset.
        /// </summary>
        public override void ResetPoolableObject() {
            if(meshFilter) {
                meshFilter.mesh = null;
            }

            if (lineRenderer) {
                lineRenderer.positionCount = 0;
            }
        }
    }
}
