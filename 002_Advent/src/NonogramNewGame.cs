using UnityEngine;
using Advent.Core;
using Advent.Games.Nonogram;

public class NonogramNewGame : MonoBehaviour
{
    [SerializeField] private ConfirmModal confirmModal;
    [SerializeField] private Canvas gameCanvas;
    [SerializeField] private NonogramGameManager gameManager;

    public void confirmNewGame()
    {
        // Confirm reloads via PreviousPuzzle only when the game canvas is already showing; either
        // way the canvas ends up active. Cancel does nothing.
        confirmModal.SetupModal(() =>
        {
            if(gameCanvas.isActiveAndEnabled)
            {
                gameManager.PreviousPuzzle();
            }
            gameCanvas.gameObject.SetActive(true);
        }, () => { });
        confirmModal.showModal();
    }
}
