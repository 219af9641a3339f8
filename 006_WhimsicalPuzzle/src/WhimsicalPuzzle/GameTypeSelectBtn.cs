using Advent.Core;
using Templates.Games.Puzzle;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    public class GameTypeSelectBtn : Templates.Games.Puzzle.GameTypeSelectBtn
    {
        [SerializeField] private Image IconImg;

        public override void Initialize(Templates.Games.Puzzle.GameTypeAssetsDTO dto) // Fills up the PopUpbtns to Display the correct puzzle
        {
            base.Initialize(dto); // Sets Up the Description and kits in the Board Select
            // The cast means this button must be given the WhimsicalPuzzle GameTypeAssetsDTO, or
            // it throws.
            IconImg.sprite = ((GameTypeAssetsDTO)dto).GameImg; // Sets up the Image on the button to match the puzzle
        }
    }
}
