/*
 * Win-dialog button handler that switches from the game canvas back to the level-select canvas.
 */
using UnityEngine;


public class NonogramWinModalSelectLevel : MonoBehaviour
{
    [SerializeField] private Canvas levelSelectCanvas;
    [SerializeField] private Canvas gameCanvas;

    public void goBackToLevelSelect()
    {
        levelSelectCanvas.gameObject.SetActive(true);
        gameCanvas.gameObject.SetActive(false);
    }

}
