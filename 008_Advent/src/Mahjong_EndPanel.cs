/*
 * Shows the final and best times in mm:ss form on a panel that fades in through a CanvasGroup.
 * Start hides the panel and wires three buttons. Done goes to the last hub through sceneNav, and
 * the other two only hide the panel. SetPanel formats both times and then shows the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Advent.Core;

public class Mahjong_EndPanel : MonoBehaviour
{
    public Button DoneButton;
    public Button PlayAgainButton;
    public Button BoardSelectionButton;

    public TextMeshProUGUI FinalTimeText;
    public TextMeshProUGUI BestTimeText;
    public SceneNavigationComponent sceneNav;

    public CanvasGroup canvasGroup;

    void Start()
    {
        // Falls back to a CanvasGroup on the same object when none is assigned.
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();

        SetActive(false); //starts invisible to player
        DoneButton.onClick.AddListener(HandleDoneButton);
        PlayAgainButton.onClick.AddListener(HandlePlayAgainButton);
        BoardSelectionButton.onClick.AddListener(HandleBoardSelectionButton);
    }

    void HandleDoneButton()
    {
        sceneNav.GoToLastHub();
    }

    void HandlePlayAgainButton()
    {
        SetActive(false);
    }
    void HandleBoardSelectionButton()
    {
        SetActive(false);
    }

    public void SetPanel(float endTime, float bestTime)
    {
        // Fractions are truncated, for example endTime 125.7 gives minutes 2, seconds (int)5.7 =
        // 5, text "02:05".
        int minutes = (int)(endTime / 60);
        int seconds = (int)(endTime - (minutes*60));
        string timerText = minutes.ToString("00") +":"+ seconds.ToString("00");

        int bestMinutes = (int)(bestTime / 60);
        int bestSeconds = (int)(bestTime - (bestMinutes * 60));
        string bestTimerText = bestMinutes.ToString("00") + ":" + bestSeconds.ToString("00");

        FinalTimeText.text = timerText;
        BestTimeText.text = bestTimerText;

        SetActive(true);
    }

    public void SetActive(bool isOn)
    {
        if(isOn)
        {
            // Showing tweens alpha over half a second, while hiding sets it at once.
            canvasGroup.DOFade(1.5f, 0.5f);
        } else {
            canvasGroup.alpha = 0;
        }

        // While hidden the panel takes no input and lets raycasts pass to UI beneath it.
        canvasGroup.interactable = isOn;
        canvasGroup.blocksRaycasts = isOn;
    }
}
