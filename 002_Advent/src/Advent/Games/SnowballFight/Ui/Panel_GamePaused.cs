/*
 * Fades a pause overlay in or out as the manager's paused flag changes, and lets other code show
 * or hide it directly, optionally without a fade.
 */
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.SnowballFight.Ui
{
    public class Panel_GamePaused : MonoBehaviour
    {
        // References
        [Header("References")] 
        [SerializeField] private CanvasGroup canvasGroup;
        
        // Tweakables
        [Header("Tweakables")] 
        [SerializeField] private float fadeDuration = 0.25f;

        private void Awake()
        {
            // Starts hidden, using the normal fade duration rather than the instant path.
            SnowballFightManager_OnGamePaused(false);
            SnowballFightManager.OnGamePaused += SnowballFightManager_OnGamePaused;
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnGamePaused -= SnowballFightManager_OnGamePaused;
        }

        private void SnowballFightManager_OnGamePaused(bool flag)
        {
            ToggleState(flag);
        }

        private void ToggleState(bool show, bool instant = false)
        {
            float duration = instant ? 0 : fadeDuration;
            // Input blocking switches at once, while only the alpha animates.
            canvasGroup.interactable = show;
            canvasGroup.blocksRaycasts = show;
            // SetUpdate(true) runs the fade on unscaled time, so it still plays when the time
            // scale is zero.
            canvasGroup.DOFade(show ? 1 : 0, duration).SetUpdate(true);
        }
        
        #region Optional

        public void Hide(bool instant = false)
        {
            ToggleState(false, instant);
        }
        
        public void Show(bool instant = false)
        {
            ToggleState(true, instant);
        }

        #endregion
    }
}
