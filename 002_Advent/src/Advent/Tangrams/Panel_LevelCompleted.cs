/*
 * Shows a fading "level completed" panel for levels whose index falls inside a set range. Awake
 * hides the panel at alpha zero and subscribes to LevelsManager.OnLevelCompleted. On a matching
 * completion the labels are filled and Show runs after showDelay seconds, starting a DOTween fade
 * from zero to full alpha.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Advent.Tangrams
{
    [RequireComponent(typeof(CanvasGroup))]
    public class Panel_LevelCompleted : MonoBehaviour
    {
		[Header("References")]
        [SerializeField]
        private int minLevelIndexToShow;
        [SerializeField]
        private int maxLevelIndexToShow = int.MaxValue;
		[SerializeField]
		private TextMeshProUGUI labelCompletePhrase;
		[SerializeField]
		private TextMeshProUGUI labelCompeltedPuzzle;
		[SerializeField]
		private CanvasGroup canvasGroup;

		[Header("Tweakables")]
        [SerializeField]
        private string completedPuzzleUnformatted = "You completed the {0} puzzle!";
        [SerializeField]
        private string completedPuzzleFormatted = "Done and sorted — thank you for tidying up!";
        [SerializeField]
        private float showDelay = 0.5f;
		[SerializeField, Min(0)]
		private float fadeDuration = 1f;
        [SerializeField]
        private Ease fadeEase = Ease.OutQuad;

        private Tween fadeTween;

        private void Awake()
        {
            Debug.Log(
                $"[Tangrams] Panel_LevelCompleted subscribing. min={minLevelIndexToShow}, max={maxLevelIndexToShow}",
                this);

            LevelsManager.OnLevelCompleted += LevelsManager_OnLevelCompleted;

            // Uses the assigned CanvasGroup, else the one on this object, else adds a new one, so
            // the fade always has a target.
            if (!canvasGroup)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            if (!canvasGroup)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            canvasGroup.alpha = 0f;
            gameObject.SetActive(false);
        }

		private void OnDestroy()
		{
            Debug.Log("[Tangrams] Panel_LevelCompleted unsubscribing.", this);

            LevelsManager.OnLevelCompleted -= LevelsManager_OnLevelCompleted;
            // Stops any running fade so it does not keep touching this destroyed panel's
            // CanvasGroup.
            fadeTween?.Kill();
		}

		private void LevelsManager_OnLevelCompleted(TangramLevel level, int index)
		{
            // Both ends are inclusive: with min 2 and max 5, indices 2 to 5 show the panel, while
            // 1 and 6 are ignored.
            if (index < minLevelIndexToShow || index > maxLevelIndexToShow)
            {
                Debug.Log(
                    $"[Tangrams] Panel_LevelCompleted ignored level outside range. " +
                    $"level={level?.name ?? "null"}, index={index}",
                    this);
                return;
            }

            labelCompletePhrase.SetText(level.completePhrase);

			// With a "{0}" placeholder the level name is put in, so "You completed the {0}
			// puzzle!" for a level named Star reads "You completed the Star puzzle!"; otherwise
			// the fixed completedPuzzleFormatted text is used.
			if (completedPuzzleUnformatted.Contains("{0}"))
			{
				labelCompeltedPuzzle.SetText(string.Format(completedPuzzleUnformatted, level.name));
			}
			else
			{
				labelCompeltedPuzzle.SetText(completedPuzzleFormatted);
			}

			Invoke(nameof(Show), showDelay);

            Debug.Log(
                $"[Tangrams] Panel_LevelCompleted shown. level={level.name}, index={index}",
                this);
        }

        private void Show()
        {
            gameObject.SetActive(true);
            // Kills the previous fade and resets alpha, so a second completion always fades in
            // from fully transparent.
            fadeTween?.Kill();
            canvasGroup.alpha = 0f;
            fadeTween = canvasGroup.DOFade(1, fadeDuration).SetEase(fadeEase);
        }
	}
}
