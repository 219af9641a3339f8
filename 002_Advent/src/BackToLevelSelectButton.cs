/*
 * Sends the player to the home base when the level-select canvas is showing; otherwise asks for
 * confirmation and, if confirmed, erases any generated board and shows that canvas.
 */
using UnityEngine;
using Advent.Core;
using Advent;

public class BackToLevelSelectButton : MonoBehaviour
{
    [SerializeField]
    private ConfirmModal confirmModal;
    [SerializeField]
    private Canvas levelSelectCanvas;

    private BoardManager boardManager;

    public void goBackToLevelSelect(){
        if(levelSelectCanvas.isActiveAndEnabled){
            SceneNavigator.GoToHomebase();
        }
        else{
            confirmModal.SetupModal(() => {
                StopBoard();
                levelSelectCanvas.gameObject.SetActive(true);
            }, () =>
            {
                return;
            });
            confirmModal.showModal();
        }
    }

    private void StopBoard(){
        // Looks up the BoardManager on first use and caches it; erasing is skipped if none exists
        // or no board was generated.
        if (boardManager == null) { boardManager = FindObjectOfType(typeof(BoardManager)) as BoardManager; }
        if (boardManager != null && boardManager.board.boardGenerated)
        {
            boardManager.EraseStage();
        }
        return;
    }
}
