using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.Nonogram {

    /// <summary>
    /// ScriptableObject that defines a Nonogram puzzle.
    /// Contains the solution grid and auto-calculates clue numbers.
    /// </summary>
    [CreateAssetMenu(fileName = "New Puzzle", menuName = "Nonogram/Puzzle")]
    public class NonogramPuzzle : ScriptableObject {

        [Header("Puzzle Info")]
        public string puzzleName = "Untitled";
        public Sprite puzzleThumbnail;

        [Header("Grid Size")]
        [Range(3, 20)]
        public int width = 5;

        [Range(3, 20)]
        public int height = 5;

        [Header("Solved Status")]
        public bool PuzzleSolved = false;

        [Header("Solution")]
        [Tooltip("Flattened array of the solution. 1 = filled, 0 = empty. Row-major order (left to right, top to bottom).")]
        public int[] solutionData;

        [Header("Color Art")]
        [Tooltip("Per-cell colors for the completed artwork. Parallel to solutionData — only meaningful for filled cells.")]
        public Color[] colorData;

        /// <summary>
        /// Checks if a cell should be filled in the solution.
        /// </summary>
        public bool IsCellFilled(int x, int y) {
            // Row-major index: on a 5-wide grid (2, 1) maps to 7. An x outside the width wraps
            // into the next row instead of failing; only the total index is bounded.
            int index = y * width + x;
            if (index < 0 || index >= solutionData.Length) {
                return false;
            }
            return solutionData[index] == 1;
        }

        /// <summary>
        /// Gets the color of a filled cell. Returns white if no color data is available.
        /// </summary>
        public Color GetCellColor(int x, int y) {
            int index = y * width + x;
            // White is also what InitializeSolution fills in, so cells without colour data reveal
            // as white.
            if (colorData == null || index < 0 || index >= colorData.Length) {
                return Color.white;
            }
            return colorData[index];
        }

        public void SetCellColor(int x, int y, Color color) {
            int index = y * width + x;
            if (colorData == null || index < 0 || index >= colorData.Length) {
                return;
            }
            colorData[index] = color;
        }

        /// <summary>
        /// Calculates the row clues (numbers shown on left of each row).
        /// </summary>
        public int[] GetRowClues(int row) {
            List<int> clues = new List<int>();
            int count = 0;

            for (int x = 0; x < width; x++) {
                // Runs of consecutive filled cells become one clue each; for 1,1,0,1 the result is
                // [2, 1].
                if (IsCellFilled(x, row)) {
                    count++;
                } else {
                    if (count > 0) {
                        clues.Add(count);
                        count = 0;
                    }
                }
            }

            // Don't forget the last group
            if (count > 0) {
                clues.Add(count);
            }

            // If no filled cells, add 0
            if (clues.Count == 0) {
                // An empty line yields the single clue 0, which the grid uses to pre-mark that
                // line.
                return new int[] { 0 };
            }

            return clues.ToArray();
        }

        /// <summary>
        /// Calculates the column clues (numbers shown above each column).
        /// </summary>
        public int[] GetColumnClues(int col) {
            List<int> clues = new List<int>();
            int count = 0;

            for (int y = 0; y < height; y++) {
                if (IsCellFilled(col, y)) {
                    count++;
                } else {
                    if (count > 0) {
                        clues.Add(count);
                        count = 0;
                    }
                }
            }

            // Don't forget the last group
            if (count > 0) {
                clues.Add(count);
            }

            // If no filled cells, add 0
            if (clues.Count == 0) {
                return new int[] { 0 };
            }

            return clues.ToArray();
        }

        /// <summary>
        /// Validates that the solution data matches the grid dimensions.
        /// </summary>
        public bool IsValid() {
            int expectedSize = width * height;
            // Colour data must match the size too, or LoadPuzzle rejects the puzzle.
            return solutionData != null &&
                   solutionData.Length == expectedSize &&
                   colorData != null &&
                   colorData.Length == expectedSize;
        }

        /// <summary>
        /// Helper method to initialize solution array.
        /// </summary>
        [ContextMenu("Initialize Empty Solution")]
        public void InitializeSolution() {
            int size = width * height;
            // Replaces both arrays, so any existing solution and colours are lost; call again
            // after changing width or height.
            solutionData = new int[size];
            colorData = new Color[size];
            for (int i = 0; i < size; i++) {
                colorData[i] = Color.white;
            }
        }
    }
}
