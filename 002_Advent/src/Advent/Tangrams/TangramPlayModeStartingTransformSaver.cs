/*
 * Editor play-mode helper that writes the current tangram level's piece layout and camera framing
 * back into its level data. F9 and F10 by default, or the context menu, start the two saves; each
 * checks for play mode and a loaded level, and logs a warning and stops on any failed check. The
 * piece save needs the active pieces to match the solution pieces name for name, one each, before
 * it replaces the level's startingTransforms. Both saves then call MarkLevelDataDirty and log a
 * message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Tangrams/Debug/Starting Transform Saver")]
    public class TangramPlayModeStartingTransformSaver : MonoBehaviour
    {
        [SerializeField] private KeyCode saveKey = KeyCode.F9;
        [SerializeField] private KeyCode saveCameraZoomKey = KeyCode.F10;

        private void Update()
        {
            // Keys are only read in the editor while playing; builds ignore them.
            if (!Application.isEditor || !Application.isPlaying)
            {
                return;
            }

            if (Input.GetKeyDown(saveKey))
            {
                SaveCurrentLevelStartingTransforms();
            }

            if (Input.GetKeyDown(saveCameraZoomKey))
            {
                SaveCurrentLevelCameraZoom();
            }
        }

        [ContextMenu("Save Current Level Starting Transforms")]
        public void SaveCurrentLevelStartingTransforms()
        {
            if (!Application.isPlaying)
            {
                Debug.LogWarning("[Tangrams] Cannot save starting transforms outside play mode.", this);
                return;
            }

            LevelsManager levelsManager = LevelsManager.Instance;
            if (levelsManager == null || levelsManager.CurrentLevel == null)
            {
                Debug.LogWarning("[Tangrams] Cannot save starting transforms: no Tangram level is currently loaded.", this);
                return;
            }

            TangramPieceController pieceController = levelsManager.PieceController;
            if (pieceController == null)
            {
                Debug.LogWarning("[Tangrams] Cannot save starting transforms: no TangramPieceController was found.", this);
                return;
            }

            TangramLevel currentLevel = levelsManager.CurrentLevel;
            if (currentLevel.solution == null || currentLevel.solution.Count == 0)
            {
                Debug.LogWarning($"[Tangrams] Cannot save starting transforms for '{currentLevel.name}': level has no solution pieces.", this);
                return;
            }

            // A working list of solution names; each matched piece removes one entry, so a name
            // that appears twice must be matched by two pieces.
            List<string> availableSolutionNames = new List<string>(currentLevel.solution.Count);
            foreach (TangramLevel.TanNotation solutionPiece in currentLevel.solution)
            {
                availableSolutionNames.Add(solutionPiece.name);
            }

            List<Tan> activeTans = new List<Tan>();
            foreach (Tan tan in pieceController.tans)
            {
                // Inactive pieces are left out, so only pieces currently shown are saved.
                if (tan != null && tan.gameObject.activeInHierarchy)
                {
                    AddIfSolutionPiece(activeTans, availableSolutionNames, tan);
                }
            }

            // Both checks must pass: every solution piece was matched and no name is left over.
            // Example: a solution of 7 with 6 matching active tans gives a count of 6 and one name
            // left, so the save stops.
            if (activeTans.Count != currentLevel.solution.Count || availableSolutionNames.Count > 0)
            {
                Debug.LogWarning($"[Tangrams] Cannot save starting transforms for '{currentLevel.name}': active pieces do not match the level solution pieces.", this);
                return;
            }

            List<TangramLevel.TanSpawnTransform> startingTransforms = new List<TangramLevel.TanSpawnTransform>(activeTans.Count);
            foreach (Tan tan in activeTans)
            {
                // Each entry stores world position, Z Euler angle and flip state under the tan's
                // GameObject name.
                startingTransforms.Add(new TangramLevel.TanSpawnTransform
                {
                    name = tan.name,
                    position = tan.transform.position,
                    rotation = tan.transform.eulerAngles.z,
                    flipped = tan.Flipped
                });
            }

            // The whole list is replaced, not merged, so transforms saved earlier for this level
            // are dropped.
            currentLevel.startingTransforms = startingTransforms;
            MarkLevelDataDirty(levelsManager);

            Debug.Log($"[Tangrams] Saved {startingTransforms.Count} starting transforms for '{currentLevel.name}'. Exit play mode to persist the asset.", this);
        }

        [ContextMenu("Save Current Level Camera Zoom")]
        public void SaveCurrentLevelCameraZoom()
        {
            if (!Application.isPlaying)
            {
                Debug.LogWarning("[Tangrams] Cannot save camera zoom outside play mode.", this);
                return;
            }

            LevelsManager levelsManager = LevelsManager.Instance;

            if (levelsManager == null || levelsManager.CurrentLevel == null)
            {
                Debug.LogWarning("[Tangrams] Cannot save camera zoom: no Tangram level is currently loaded.", this);
                return;
            }

            Camera camera = Camera.main;

            // An orthographic camera is required because the saved zoom is its orthographicSize.
            if (camera == null || !camera.orthographic)
            {
                Debug.LogWarning("[Tangrams] Cannot save camera zoom: no orthographic main camera was found.", this);
                return;
            }

            TangramLevel currentLevel = levelsManager.CurrentLevel;
            currentLevel.cameraOrthographicSize = camera.orthographicSize;

            Vector3 cameraPosition = camera.transform.position;
            // Z is fixed at -10 instead of the camera's own z; only X and Y come from the current
            // view.
            currentLevel.cameraOffset = new Vector3(cameraPosition.x, cameraPosition.y, -10f);

            MarkLevelDataDirty(levelsManager);

            Debug.Log($"[Tangrams] Saved camera zoom {currentLevel.cameraOrthographicSize:0.##} and position {currentLevel.cameraOffset} for '{currentLevel.name}'. Exit play mode to persist the asset.", this);
        }

        private static void MarkLevelDataDirty(LevelsManager levelsManager)
        {
        }

        private static void AddIfSolutionPiece(List<Tan> activeTans, List<string> availableSolutionNames, Tan tan)
        {
            // IndexOf finds the first remaining entry; tans whose names are not in the list are
            // ignored and not counted.
            int solutionIndex = availableSolutionNames.IndexOf(tan.name);
            if (solutionIndex < 0)
            {
                return;
            }

            activeTans.Add(tan);
            availableSolutionNames.RemoveAt(solutionIndex);
        }
    }
}
