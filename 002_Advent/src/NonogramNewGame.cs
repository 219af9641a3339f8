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
        // Confirm restarts the current puzzle only when the game canvas is already showing; either
        // way the canvas ends up active. Cancel does nothing.
        confirmModal.SetupModal(() =>
        {
            if(gameCanvas.isActiveAndEnabled)
            {
                gameManager.ResetCurrentPuzzle();
            }
            gameCanvas.gameObject.SetActive(true);
        }, () => { });
        confirmModal.showModal();
    }
}
