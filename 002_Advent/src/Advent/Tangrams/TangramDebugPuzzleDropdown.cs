/*
 * Fills a debug dropdown with a placeholder entry followed by each tangram level's name, and loads
 * the chosen level. Entry 0 is the placeholder, so dropdown index n maps to level n - 1.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Tangrams
{
    public class TangramDebugPuzzleDropdown : MonoBehaviour
    {
        public TangramPuzzlePieceManager puzzlePieceManager;

        private TMP_Dropdown dropdown;

        private void Awake()
        {
            dropdown = GetComponent<TMP_Dropdown>();
            // Options set in the inspector are cleared so only the placeholder and level names
            // remain.
            dropdown.ClearOptions();

            List<string> options = new();
            options.Add("Select Level");
            foreach (TangramLevel level in puzzlePieceManager.levelData.levels)
            {
                options.Add(level.name);
            }

            dropdown.AddOptions(options);
        }

        public void ChangePuzzle(int index)
        {
            if (index == 0)
                return;
            puzzlePieceManager.LoadPuzzle(puzzlePieceManager.levelData.levels[index - 1]);
        }
    }
}
