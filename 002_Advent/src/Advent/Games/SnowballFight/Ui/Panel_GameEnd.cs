/*
 * Shows the end-of-game results. On the manager's end-game event it announces a victory animation
 * to the core event manager, fills the score and hits labels, activates the panel and fades it in.
 */
using Advent.Core;
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.SnowballFight.Ui
{
    public class Panel_GameEnd : MonoBehaviour
    {
        // References
        [Header("References")]
        [SerializeField] private TMPro.TextMeshProUGUI labelScore;
        [SerializeField] private TMPro.TextMeshProUGUI labelHits;
        private CanvasGroup canvasGroup;
        
        // Tweakables
        [Header("Tweakables")]
        [SerializeField] private float fadeInDuration = 1;
        [SerializeField, TextArea(2, 5)] private string unformattedScoreText = "Score: {0}\nHigh Score: {1}";
        [SerializeField, TextArea(2, 5)] private string unformattedHitsText = "Hitst: {0}\nMostHits: {1}";
        
        // Properties
        private Tween fadeInTween;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();

            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            
            canvasGroup.alpha = 0;

            SnowballFightManager.OnEndGame += SnowballFightManager_OnEndGame;
            // The panel hides itself right after subscribing. It unsubscribes only in OnDestroy,
            // so it still reacts while inactive.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            fadeInTween?.Kill();

            SnowballFightManager.OnEndGame -= SnowballFightManager_OnEndGame;
        }

        private void SnowballFightManager_OnEndGame(int finalScore, int highscore, int hitsCount, int mostHitsCount)
        {
            Advent.Core.EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new {});
            
            // With finalScore 1200 and highscore 1500, the default text reads "Score: 1200" and
            // "High Score: 1500" on two lines.
            labelScore?.SetText(string.Format(unformattedScoreText, finalScore, highscore));
            labelHits?.SetText(string.Format(unformattedHitsText, hitsCount, mostHitsCount));

            // A repeated end-game restarts the fade from transparent instead of stacking tweens.
            fadeInTween?.Kill();
            canvasGroup.alpha = 0;

            gameObject.SetActive(true);

            fadeInTween = canvasGroup
                          .DOFade(1, fadeInDuration)
                          .OnComplete(() => fadeInTween = null);
        }
    }
}
