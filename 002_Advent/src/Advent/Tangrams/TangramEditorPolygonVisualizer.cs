/*
 * Shows each of the drawer's polygons as a mesh taken from a pool. It subscribes to
 * onPolygonsUpdated in Awake, builds once in Start, and unsubscribes in OnDestroy. UpdateMeshes
 * first grows or shrinks polygonMeshes so there is one entry per polygon, taking from the pool or
 * returning from the end of the list. It then generates a mesh for each polygon. An entry is
 * hidden when drawing is disabled or the generator returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams {
    // Relies on: TangramEditorPolygonDrawer
    public class TangramEditorPolygonVisualizer : MonoBehaviour {
        /// <summary>
        /// Set in Awake, so the last instance to wake is the one referenced.
        /// </summary>
        public static TangramEditorPolygonVisualizer instance;
        public TangramEditorPolygonDrawer polygonDrawer;

        [Header("Mesh Visualizers")]
        public ObjectPool meshPool;
        public Transform meshPoolParent;
        public Material puzzleMat, holeMat;

        /// <summary>
        /// Entry i shows polygons[i]; MatchPanelsToPolys keeps the counts equal.
        /// </summary>
        private List<TangramMesh> polygonMeshes = new List<TangramMesh>();


        private void Awake() {
            instance = this;

            // The storage parent is set before the initial fill.
            meshPool.storageTransform = meshPoolParent;
            meshPool.FillPoolWithInitialObjects();

            polygonDrawer.onPolygonsUpdated += UpdateMeshes;
        }

        private void Start() {
            UpdateMeshes();
        }

        private void OnDestroy() {
            polygonDrawer.onPolygonsUpdated -= UpdateMeshes;
        }

        // Executed when points are changed or polygons added/deleted
        public void UpdateMeshes() {
            // This must run first so polygonMeshes[i] exists for every polygon index used below.
            MatchPanelsToPolys();

            for (int i = 0; i < polygonDrawer.polygons.Count; i++) {
                bool isPuzzle = i == 0;

                TangramMesh polygonMesh = polygonMeshes[i];
                // When drawing is disabled, no mesh is generated, so every entry takes the hidden
                // branch.
                Mesh mesh = polygonDrawer.DrawingEnabled ? TangramMeshGenerator.instance.GenerateMesh(polygonDrawer.polygons[i].vertices) : null;

                if (mesh != null) {
                    polygonMesh.meshFilter.mesh = mesh;

                    if (polygonMesh.meshRenderer) {
                        polygonMesh.meshRenderer.enabled = true;
                    }

                    if (polygonMesh.lineRenderer) {
                        polygonMesh.lineRenderer.enabled = false;
                    }

                    // The puzzle polygon uses puzzleMat; all others use holeMat.
                    polygonMesh.meshRenderer.material = isPuzzle ? puzzleMat : holeMat;
                    polygonMesh.gameObject.SetActive(true);
                    // Each polygon sits at its own depth, e.g. z = -0.1 for index 0 and -0.3 for
                    // index 2.
                    polygonMesh.transform.position = -Vector3.forward * (0.1f + 0.1f * i);
                } else {
                    polygonMesh.gameObject.SetActive(false);
                }
            }
        }

        private void MatchPanelsToPolys() {
            // Add Panels until we have an equal amount to the number of polygons
            while(polygonMeshes.Count < polygonDrawer.polygons.Count) {
                AddMesh();
            }

            // Remove Panels until we have an equal amount to the number of polygons
            while(polygonMeshes.Count > polygonDrawer.polygons.Count) {
                RemoveMesh();
            }
        }

        private void AddMesh() {
            TangramMesh newMesh = (TangramMesh)meshPool.GetInstanceFromPool();
            polygonMeshes.Add(newMesh);
        }

        private void RemoveMesh() {
            // Meshes are returned from the end, so the entries for lower polygon indices keep
            // their objects.
            polygonMeshes[^1].ReturnToPool();
            polygonMeshes.RemoveAt(polygonMeshes.Count - 1);
        }
    }
}
