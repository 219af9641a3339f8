/*
 * Drives the editor bar for moving between levels and for creating, saving, duplicating,
 * recentering, clearing and deleting them. currentLevelIndex is the selected level in the data
 * manager's list. Navigation, create and duplicate first save the current level, using the input
 * field's text as its name and the default solution save mode. That way edits carry over when
 * switching levels. UpdateLevelDisplay refreshes the label and name field, and enables the level
 * buttons only when at least one level exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Tangrams {
    public class TopPanel : MonoBehaviour {
        public TangramEditorDataManager editorDataManager;
        public TangramEditorPieceManager editorPieceManager;
        public TangramEditorPolygonDrawer editorPolygonDrawer;

        [Header("Top Bar")]
        public int currentLevelIndex;
        public TMP_Text levelCount;
        public TMP_InputField inputField;

        [Header("Bottom Buttons")]
        public Button newLevelButton;
        public Button saveLevelButton;
        public Button duplicateButton;
        public Button recenterLevelButton;
        public Button clearLevelButton;
        public Button deleteLevelButton;

        private void Start() {
            // With no levels there is nothing to load; the display then shows the empty state.
            if( editorDataManager.GetPuzzleCount() != 0) {
                editorDataManager.LoadPuzzle(currentLevelIndex);
            }

            UpdateLevelDisplay();
        }

        public void UpdateLevelDisplay() {
            bool levelMode = editorDataManager.GetPuzzleCount() != 0;

            if(levelMode) {
                var activeLevel = editorDataManager.GetTangramLevel(currentLevelIndex);

                inputField.SetTextWithoutNotify(activeLevel.name);
                // Shown as 1-based, e.g. index 0 of 3 levels reads "1/3".
                levelCount.text = string.Format("{0}/{1}", currentLevelIndex + 1, editorDataManager.GetPuzzleCount());
            } else {
                levelCount.text = $"[No levels available]";
                inputField.SetTextWithoutNotify("");
            }

            // Enable buttons
            saveLevelButton.interactable = levelMode;
            duplicateButton.interactable = levelMode;
            recenterLevelButton.interactable = levelMode;
            clearLevelButton.interactable = levelMode;
            deleteLevelButton.interactable = levelMode;
            inputField.interactable = levelMode;
        }

        public void PrevLevel() {
            // Saving runs before the count check; SaveCurrentLevel itself does nothing when there
            // are no levels.
            SaveCurrentLevel();

            // No levels available
            if(editorDataManager.GetPuzzleCount() == 0) { return; }

            // Adding the count before subtracting keeps the value non-negative, e.g. index 0 of 5
            // gives (0 + 5 - 1) % 5 = 4.
            currentLevelIndex = (currentLevelIndex + editorDataManager.GetPuzzleCount() - 1) % editorDataManager.GetPuzzleCount();
            editorDataManager.LoadPuzzle(currentLevelIndex);
            UpdateLevelDisplay();
        }

        public void NextLevel() {
            SaveCurrentLevel();

            // No levels available
            if( editorDataManager.GetPuzzleCount() == 0 ) { return; }

            // Wraps from the last level to the first, e.g. index 4 of 5 gives 0.
            currentLevelIndex = (currentLevelIndex + 1) % editorDataManager.GetPuzzleCount();
            editorDataManager.LoadPuzzle(currentLevelIndex);
            UpdateLevelDisplay();
        }

        public void CreateNewLevel() {
            SaveCurrentLevel();

            // Creation fails, doing nothing, when a level with an empty name already exists, so
            // only one unnamed level can exist at a time.
            if(editorDataManager.CreateNewPuzzle(out TangramLevel newLevel)) {
                // The index is found by reference, so a level sharing its name is never taken for it.
                currentLevelIndex = editorDataManager.GetLevelIndex(newLevel);
                editorDataManager.LoadPuzzle(newLevel);
                UpdateLevelDisplay();
            }
        }

        public void SaveLevel() {
            SaveCurrentLevel();
        }

        public void Duplicate() {
            SaveCurrentLevel();

            // The copy is appended with "(Copy)" added to its name, and it becomes the selected
            // level.
            if (editorDataManager.DuplicatePuzzle(currentLevelIndex, out TangramLevel newLevel)) {
                currentLevelIndex = editorDataManager.GetLevelIndex(newLevel);
                editorDataManager.LoadPuzzle(newLevel);
                UpdateLevelDisplay();
            }
        }

        public void RecenterLevel() {
            // Polygons are shifted by the same offset that the piece controller reports for the
            // pieces.
            editorPieceManager.pieceController.RecenterTans(out Vector3 offset);
            editorPolygonDrawer.RecenterPolysByOffset(offset);
        }

        public void ClearLevel() {
            // Only the scene is cleared; the stored level changes when it is next saved.
            editorPieceManager.RemoveAllPieces();
            editorPolygonDrawer.DeleteAllPolygons();
        }

        public void DeleteLevel() {
            if(editorDataManager.GetPuzzleCount() == 0) {
                return;
            }

            // Takes the level at the current index; the count check above keeps this lookup off an
            // empty list.
            TangramLevel levelData = editorDataManager.GetTangramLevel(currentLevelIndex);

            if (levelData != null && editorDataManager.DeletePuzzle(levelData)) {
                // After removing the last level the index drops to the new last one, e.g. deleting
                // index 4 of 5 gives Clamp(4, 0, 3) = 3. If the list is now empty the index stays 0
                // and nothing is loaded.
                currentLevelIndex = Mathf.Clamp(currentLevelIndex, 0, Mathf.Max(0, editorDataManager.GetPuzzleCount() - 1));
                if (editorDataManager.GetPuzzleCount() > 0) editorDataManager.LoadPuzzle(currentLevelIndex);
                UpdateLevelDisplay();
            }
        }

        private void SaveCurrentLevel() {
            if (editorDataManager.GetPuzzleCount() == 0) { return; }

            TangramLevel levelData = editorDataManager.GetTangramLevel(currentLevelIndex);
            // Uses the default save mode, SaveAsSolution, so the level's tans list is left
            // unchanged.
            editorDataManager.SaveAndOverwritePuzzle(levelData, inputField.text);
        }

    }

}
