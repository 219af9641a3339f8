/*
 * Turns TangramLevel data into scene objects and registers them with the puzzle controller. The
 * first polygon becomes the puzzle (collider, edge collider and outline line). Each further
 * polygon becomes a pooled "HOLE" tan drawn with an outline-only mesh. Solution pieces are then
 * spawned from the pool, and the resulting pieceController.tans list, holes first, is passed to
 * RegisterPuzzle. UnloadPuzzle undoes this. MovePiecesToSolution snaps existing pieces into place
 * and requests a solve check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Advent.Tangrams
{
    public class TangramPuzzlePieceManager : MonoBehaviour
    {
        public TangramPuzzleController puzzleController;
        public TangramPieceController pieceController;
        public Tan puzzleTan;
        public LineRenderer puzzleLineRenderer;
        
        [Header("Debug Level Select")]
        public TangramLevels levelData;
        public int levelIndex;
        
        [Header("Hole Display")]
        public ObjectPool meshPool;
        public Transform meshPoolParent;
        public float holeLineWidth = 0.05f;
        public Material holeLineMaterial;
        private List<TangramMesh> polygonMeshes = new List<TangramMesh>();

        /// <summary>
        /// Sets the storage parent before filling, so the initial pool objects are placed under it.
        /// </summary>
        void Awake()
        {
            meshPool.storageTransform = meshPoolParent;
            meshPool.FillPoolWithInitialObjects();
        }
        
        /// <summary>
        /// Clears the previous level's tans and hole meshes before building a new one. A null level
        /// leaves the current puzzle untouched.
        /// </summary>
        public void LoadPuzzle(TangramLevel level)
        {
            if (level == null) return;

            ClearPuzzleTans();
            RemoveAllHoleMeshes();

            if (level.polys.Count >= 1)
            {
                var puzzleVertices = level.polys[0];
                // These outline vectors become the puzzle's edge polygon, whose contacts the
                // controller accepts only inside the puzzle polygon.
                Vector2[] edgeVertices = TangramMeshGenerator.instance.GenerateOutlineVectors(puzzleVertices.vertices, 0.1f);
                if (puzzleTan) puzzleTan.gameObject.SetActive(true);
                puzzleTan.OverwritePolygonPoints(puzzleVertices.vertices.ToArray(), Tan.TanPolygon.Polygon);
                puzzleTan.OverwritePolygonPoints(edgeVertices, Tan.TanPolygon.EdgePolygon);
                puzzleTan.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
                // LineRenderer needs Vector3 positions, so each Vector2 vertex is copied with z =
                // 0.
                Vector3[] lineRendererVerts = new Vector3[puzzleVertices.vertices.Count];
                for (int i = 0; i < lineRendererVerts.Length; i++)
                {
                    lineRendererVerts[i] = puzzleVertices.vertices[i];
                }

                puzzleLineRenderer.enabled = level.showOutline;
                puzzleLineRenderer.positionCount = lineRendererVerts.Length;
                puzzleLineRenderer.SetPositions(lineRendererVerts);
                
                pieceController.puzzle = puzzleTan;
            }

            // Each hole uses the same vertices for its outer and inner polygon. It is added to
            // pieceController.tans, so the controller also requires it to touch the puzzle.
            if (level.polys.Count > 1)
            {
                for (int i = 1; i < level.polys.Count; i++)
                {
                    var holeVertices = level.polys[i];
                    Tan holeTan = pieceController.tanPoolManager.GetTanFromPool("HOLE");
                    if (holeTan)
                    {
                        holeTan.OverwritePolygonPoints(holeVertices.vertices.ToArray(), Tan.TanPolygon.Polygon);
                        holeTan.OverwritePolygonPoints(holeVertices.vertices.ToArray(), Tan.TanPolygon.InnerPolygon);
                        holeTan.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
                        TangramMesh holeMesh = AddHoleMesh();
                        SetHoleLine(holeMesh, holeVertices.vertices);
                        pieceController.tans.Add(holeTan);
                    }
                }
            }

            // Pieces are appended after the holes, and RegisterPuzzle then receives the combined
            // list.
            LoadNewPiecesFromLevelData(level.solution, level.startingTransforms);
            puzzleController.RegisterPuzzle(pieceController.tans, pieceController.puzzle);
        }

        public void UnloadPuzzle()
        {
            ClearPuzzleTans();
            RemoveAllHoleMeshes();

            if (puzzleLineRenderer)
            {
                puzzleLineRenderer.positionCount = 0;
            }

            if (puzzleTan)
            {
                puzzleTan.gameObject.SetActive(false);
            }

            if (pieceController)
            {
                pieceController.puzzle = null;
            }

            if (puzzleController)
            {
                puzzleController.ClearRegisteredPuzzle();
            }
        }

        private TangramMesh AddHoleMesh()
        {
            TangramMesh holeMesh = (TangramMesh)meshPool.GetInstanceFromPool();
            polygonMeshes.Add(holeMesh);
            return holeMesh;
        }

        /// <summary>
        /// Hides any fill and disables the mesh renderer, then reuses or adds a LineRenderer. The
        /// line is drawn in local space with loop set, so the last vertex joins the first. Its
        /// material comes from holeLineMaterial, else the puzzle line's material, else stays as it
        /// is.
        /// </summary>
        private void SetHoleLine(TangramMesh meshDisplay, IList<Vector2> vertices)
        {
            if (!meshDisplay || vertices == null || vertices.Count == 0) return;

            // Hole visuals should keep outlines only; fills hide art on multi-layer puzzles.
            if (meshDisplay.meshFilter) meshDisplay.meshFilter.mesh = null;
            if (meshDisplay.meshRenderer) meshDisplay.meshRenderer.enabled = false;

            LineRenderer lineDisplay = meshDisplay.lineRenderer
                ? meshDisplay.lineRenderer
                : meshDisplay.GetComponent<LineRenderer>();
            if (!lineDisplay)
            {
                lineDisplay = meshDisplay.gameObject.AddComponent<LineRenderer>();
                meshDisplay.lineRenderer = lineDisplay;
            }

            lineDisplay.enabled = true;
            lineDisplay.useWorldSpace = false;
            lineDisplay.startWidth = holeLineWidth;
            lineDisplay.endWidth = holeLineWidth;
            lineDisplay.loop = true;
            Material baseLineMaterial = holeLineMaterial ? holeLineMaterial : (puzzleLineRenderer ? puzzleLineRenderer.sharedMaterial : null);
            if (baseLineMaterial)
            {
                lineDisplay.sharedMaterial = baseLineMaterial;
            }
            lineDisplay.positionCount = vertices.Count;
            for (int i = 0; i < vertices.Count; i++)
            {
                lineDisplay.SetPosition(i, new Vector3(vertices[i].x, vertices[i].y, 0));
            }
        }

        /// <summary>
        /// Returns meshes to the pool from the end of the list, so each removal is a cheap RemoveAt
        /// on the last index.
        /// </summary>
        private void RemoveAllHoleMeshes()
        {
            while (polygonMeshes.Count > 0)
            {
                polygonMeshes[polygonMeshes.Count - 1].ReturnToPool();
                polygonMeshes.RemoveAt(polygonMeshes.Count - 1);
            }
        }

        public void LoadNewPiecesFromLevelData(List<TangramLevel.TanNotation> tanNotations, bool randomizePositions)
        {
            LoadNewPiecesFromLevelData(tanNotations, null, randomizePositions);
        }

        /// <summary>
        /// Starting transforms are used only when their count equals the number of notations. If
        /// every entry also has a non-empty name, each entry's name and flip choose the piece;
        /// otherwise the notation does. Without transforms, a piece goes to a random position or to
        /// its notation position. Names the pool cannot supply are skipped, which leaves fewer
        /// tans.
        /// </summary>
        public void LoadNewPiecesFromLevelData(List<TangramLevel.TanNotation> tanNotations, List<TangramLevel.TanSpawnTransform> startingTransforms = null, bool randomizePositions = true)
        {
            bool hasRuntimeStartingTransforms = startingTransforms != null && startingTransforms.Count == tanNotations.Count;
            bool usesNamedStartingTransforms = hasRuntimeStartingTransforms && HasNamedStartingTransforms(startingTransforms);

            for (int i = 0; i < tanNotations.Count; i++)
            {
                TangramLevel.TanNotation t = tanNotations[i];
                TangramLevel.TanSpawnTransform spawnTransform = hasRuntimeStartingTransforms ? startingTransforms[i] : null;
                string tanNameToSpawn = usesNamedStartingTransforms ? spawnTransform.name : t.name;
                Tan newPiece = pieceController.tanPoolManager.GetTanFromPool(tanNameToSpawn);
                if (newPiece)
                {
                    pieceController.tans.Add(newPiece);
                    bool shouldFlip = usesNamedStartingTransforms ? spawnTransform.flipped : t.flipped;
                    if (newPiece.Flipped != shouldFlip) newPiece.Flip();
                    if (hasRuntimeStartingTransforms)
                    {
                        newPiece.transform.position = spawnTransform.position;
                        newPiece.transform.rotation = Quaternion.Euler(0, 0, spawnTransform.rotation);
                    }
                    else
                    {
                        newPiece.transform.position = randomizePositions ?  RandomizePosition() : (Vector3)t.position;
                        newPiece.transform.rotation = Quaternion.Euler(0, 0, t.rotation);
                    }
                }
            }

            Vector3 RandomizePosition()
            {
                // Gives x a magnitude of 3.5 to 5 on a random side and y from -3.25 to 3.25. For
                // example, a range result of 4 and a Random.value of 0.3 give x = 4, since only
                // values above 0.5 flip the sign.
                return Vector3.right * Random.Range(3.5f, 5f) * (Random.value > 0.5f ? -1 : 1) + Vector3.up * Random.Range(-3.25f, 3.25f);
            }

            bool HasNamedStartingTransforms(List<TangramLevel.TanSpawnTransform> transforms)
            {
                foreach (TangramLevel.TanSpawnTransform transform in transforms)
                {
                    if (transform == null || string.IsNullOrEmpty(transform.name)) return false;
                }
                return true;
            }
        }  
        
        /// <summary>
        /// Matches solution entries to interactable tans by name, each tan at most once, so two
        /// entries with the same name go to two different tans. The current z is kept. Marking the
        /// puzzle dirty before the check lets OnPuzzleSolved fire again.
        /// </summary>
        public void MovePiecesToSolution(TangramLevel level)
        {
            if (level == null) return;

            List<Tan> remainingTans = new List<Tan>(pieceController.tans);

            foreach (TangramLevel.TanNotation tanNotation in level.solution)
            {
                Tan tan = FindAvailableTanByName(remainingTans, tanNotation.name);
                if (!tan) continue;

                remainingTans.Remove(tan);
                if (tan.Flipped != tanNotation.flipped) tan.Flip();
                tan.transform.SetPositionAndRotation(
                    new Vector3(tanNotation.position.x, tanNotation.position.y, tan.transform.position.z),
                    Quaternion.Euler(0f, 0f, tanNotation.rotation)
                );
            }

            TangramInputController.instance.ResetStateMachine();
            puzzleController.MarkPuzzleDirty();
            puzzleController.RequestPuzzleSolveCheck();
        }

        private Tan FindAvailableTanByName(List<Tan> tans, string tanName)
        {
            foreach (Tan tan in tans)
            {
                if (tan && tan.interactable && tan.name == tanName)
                {
                    return tan;
                }
            }

            return null;
        }

        /// <summary>
        /// Resets input state before the pieces disappear. The loop always takes index 0, returning
        /// it to the pool and then removing it until the shared list is empty.
        /// </summary>
        public void ClearPuzzleTans()
        {
            TangramInputController.instance.ResetStateMachine();
            List<Tan> pieces = pieceController.tans;
            while (pieces.Count > 0)
            {
                pieces[0].ReturnToPool();
                pieceController.tans.Remove(pieces[0]);
            }
        }
    }
}
