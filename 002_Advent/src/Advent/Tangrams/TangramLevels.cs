using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams {
    [CreateAssetMenu(fileName = "Tangram Level Data", menuName = "Tangrams/Tangram Level Data")]
    public class TangramLevels : ScriptableObject {
        public List<TangramLevel> levels;

        /// <summary>A list of files that have changed in the editor and should be saved when exiting PlayMode.</summary>
        public static HashSet<TangramLevels> LevelsEditedInPlayMode = new HashSet<TangramLevels>();
    }

    /// <summary>
    /// Serialized level layout. The first polygon is the puzzle outline; any others are solution
    /// polygons.
    /// </summary>
    [System.Serializable]
    public class TangramLevel {
        public string name;

        public List<TangramPolygon> polys = new List<TangramPolygon>();
        public List<TanNotation> tans = new List<TanNotation>();

        public List<TanNotation> solution = new List<TanNotation>();

        public bool showOutline = true;
        public bool enableLevelObject = true;

        public string completePhrase;

        public float cameraOrthographicSize;

        [Tooltip("Absolute world position assigned to the main camera when this level loads.")]
        public Vector3 cameraOffset;

        /// <summary>
        /// Optional reference to a Sprite asset to use when this Tangram level has been completed.
        /// </summary>
        public Sprite completedTangramIcon;

        /// <summary>
        /// Pre-defined starting locations for each Tangram piece.<br />
        /// This cannot be implemented right now - it requires an overhaul of the Tangram Piece Controller/placeholders 
        /// and may not be feasible/time-efficient to achieve!<br />
        /// </summary>
        public List<TanSpawnTransform> startingTransforms = new List<TanSpawnTransform>();

        public TangramLevel(string name) {
            this.name = name;
            // Every new level starts with an empty puzzle polygon so that index 0 exists.
            polys.Add(new TangramPolygon());
        }

        public void SetPolygons(IList<TangramPolygon> polygons) {
            polys ??= new List<TangramPolygon>();
            polys.Clear();

            foreach(var p in polygons) {
                // Copies vertices so the saved level does not share lists with the editor.
                polys.Add(new TangramPolygon(p.vertices));
            }

            // An empty list still keeps one polygon, matching the index-0 rule.
            if(polys.Count == 0) {
                polys.Add(new TangramPolygon());
            }
        }


        public enum TanSaveMode {
            /// <summary>Overwrite the Tans layout data for this level</summary>
            SaveToTansList,
            /// <summary>Only update the Solution Tans layout data for this level.</summary>
            SaveAsSolution,
            /// <summary>Updates the Tans and Solution Tans data for this level.</summary>
            SaveToBoth
        }

        public void SetTans(IList<Tan> tans, TanSaveMode saveMode) {
            var tanNotationList = new List<TanNotation>();

            // Save currently spawned tans data into a list
            foreach (var tan in tans) {
                // Uses the piece object's name as the pool key, so it must match the pool names
                // used when loading.
                tanNotationList.Add(new TanNotation() {
                    name = tan.name,
                    position = tan.transform.position,
                    rotation = tan.transform.eulerAngles.z,
                    flipped = tan.Flipped
                });
            }

            if (saveMode == TanSaveMode.SaveToTansList || saveMode == TanSaveMode.SaveToBoth) {
                this.tans = tanNotationList;
            }

            if (saveMode == TanSaveMode.SaveAsSolution || saveMode == TanSaveMode.SaveToBoth) {
                // Copies the list so the solution does not share a list object with the tans list
                // when saving to both.
                solution = new List<TanNotation>(tanNotationList);
            }
        }

        public void DuplicateFrom(TangramLevel level) {
            SetPolygons(level.polys);

            tans.Clear();
            // Notation entries are reference objects, so the copy shares them with the source
            // level.
            tans.AddRange(level.tans);

            solution.Clear();
            solution.AddRange(level.solution);

            startingTransforms ??= new List<TanSpawnTransform>();
            startingTransforms.Clear();

            if (level.startingTransforms != null) {
                startingTransforms.AddRange(level.startingTransforms);
            }

            showOutline = level.showOutline;
            enableLevelObject = level.enableLevelObject;

            cameraOrthographicSize = level.cameraOrthographicSize;
            cameraOffset = level.cameraOffset;
        }

        public bool IsPuzzleValid() {
            // A puzzle needs pieces and an outline with at least three vertices.
            return tans.Count > 0 && polys.Count > 0 && polys[0].vertices != null && polys[0].vertices.Count >= 3;
        }


        [System.Serializable]
        public class TanNotation {
            public string name;
            public Vector2 position;
            public float rotation;
            public bool flipped;
        }

        [System.Serializable]
        public class TanSpawnTransform {
            public string name;
            public Vector2 position;
            public float rotation;
            public bool flipped;
        }
    }
}
