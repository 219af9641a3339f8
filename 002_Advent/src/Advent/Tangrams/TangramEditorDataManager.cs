#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

namespace Advent.Tangrams {
    public class TangramEditorDataManager : MonoBehaviour {
        public TangramEditorDataManager instance;

        public TangramLevels tangramLevels;

        public TangramPieceController pieceController;
        public TangramEditorPieceManager editorPieceManager;
        public TangramEditorPolygonDrawer polyDrawer;
        public TopPanel topPanel;

        private void Awake() {
            instance = this;
        }

        public TangramLevel GetTangramLevel(int index) {
            return tangramLevels.levels[index];
        }

        public bool CreateNewPuzzle(out TangramLevel newLevel) {
            if (GetLevelIndex("") != -1) {
                newLevel = null;
                return false;
            }

            newLevel = CreateNewPuzzle("");
            return true;
        }

        // Create new level, add it to the levels list, and return a reference to it
        private TangramLevel CreateNewPuzzle(string name) {
            TangramLevel newLevel = new(name);
            tangramLevels.levels.Add(newLevel);

            MarkFileAsDirtyForPlayModeSave();
            return newLevel;
        }

        public bool DuplicatePuzzle(int index, out TangramLevel newLevel) {
            TangramLevel levelToCopy = tangramLevels.levels[index];

            newLevel = CreateNewPuzzle(levelToCopy.name + "(Copy)");
            newLevel.DuplicateFrom(levelToCopy);

            return true;
        }


        // Note: we are not automatically saving levels since we
        // need the level name first (through the inspector)
        // This also lets us set up puzzles without wasting time
        // saving bad levels
        public void SaveAndOverwritePuzzle(TangramLevel levelData, string name, TangramLevel.TanSaveMode tanSaveMode = TangramLevel.TanSaveMode.SaveAsSolution) {
            if( tangramLevels == null || levelData == null) {
                Debug.LogError("Missing Tangram Levels Scriptable Object or Level Data!");
                return;
            }

            levelData.name = name;
            levelData.SetPolygons(polyDrawer.polygons);
            levelData.SetTans(pieceController.tans, tanSaveMode);

            OnSuccessfullySavedLevel?.Invoke();

            MarkFileAsDirtyForPlayModeSave();
        }

        public void LoadPuzzle(TangramLevel level) {
            topPanel.inputField.SetTextWithoutNotify(level.name);

            // Load the polygons
            polyDrawer.LoadNewPolygons(level.polys);

            if (level.solution.Count > 0) {
                editorPieceManager.LoadNewPiecesFromLevelData(level.solution);
            } else {
                editorPieceManager.LoadNewPiecesFromLevelData(level.tans);
            }
        }

        public void LoadPuzzle(int index) {
            LoadPuzzle(tangramLevels.levels[index]);
        }

        public bool DeletePuzzle(TangramLevel level) {
            int levelIndex = GetLevelIndex(level);

            if (levelIndex == -1) {
                return false;
            }

            tangramLevels.levels.RemoveAt(levelIndex);
            MarkFileAsDirtyForPlayModeSave();
            return true;
        }

        public int GetLevelIndex(TangramLevel levelData) {
            return tangramLevels.levels.IndexOf(levelData);
        }

        public int GetLevelIndex(string name) {
            for (int i = 0; i < tangramLevels.levels.Count; i++) {
                if (tangramLevels.levels[i].name == name) {
                    return i;
                }
            }

            return -1;
        }

        public int GetPuzzleCount() {
            return tangramLevels.levels.Count;
        }

        public static event System.Action OnSuccessfullySavedLevel;

        public void MarkFileAsDirtyForPlayModeSave() {
            // Mark this file and remember to save in play-mode below
            TangramLevels.LevelsEditedInPlayMode.Add(tangramLevels);
        }

        #region UNITY EDITOR METHODS

#if UNITY_EDITOR
        [InitializeOnLoadMethod]
        static void PreloadTangramLevels() {

            // We subscribe to our method here, but it can also be done from 
            // any other [RuntimeInitializeOnLoadMethod] methods, 
            // depending on their order of execution
            EditorApplication.playModeStateChanged += ResetGameObjectOnLevelLoad;
        }

        private static void ResetGameObjectOnLevelLoad(PlayModeStateChange stateChange) {
            if (stateChange == PlayModeStateChange.ExitingPlayMode) {
                // need to do this check every time we exit, as the object we modify
                // may be created when we hit play
                foreach (TangramLevels levels in TangramLevels.LevelsEditedInPlayMode) {
                    EditorUtility.SetDirty(levels);
                }

                TangramLevels.LevelsEditedInPlayMode.Clear();
                SaveTangramLevels();
            }
        }

        /// <summary>
        /// Call this method to set any TangramLevels data objects as dirty, so the next time
        /// the game toggles from Unity Editor play-mode to editor-mode, changes to storage data will be automatically saved.
        /// </summary>
        /// <param name="tangramLevels">An instance of a file of type TangramLevels.</param>
        public static void SetDirtyForPlayModeSave(TangramLevels tangramLevels) {
            TangramLevels.LevelsEditedInPlayMode.Add(tangramLevels);
        }

        /// <summary> Attempts to save tangram levels to disk manually (in-editor only). </summary>
        [MenuItem("Maple Studio/Tangrams/Save Tangram Levels")]
        public static void SaveTangramLevels() {
            AssetDatabase.SaveAssets();
        }
#endif
        #endregion
    }
}
