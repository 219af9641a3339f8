/*
 * Shows on-screen control hints, touch or keyboard depending on whether the device is handheld,
 * and fades them out after the player first moves. On handheld devices a stored preference keeps
 * the hint at a partial alpha instead of hiding it, and the options modal can change that alpha
 * once the fade has finished. A controller reset restores full opacity and allows a new fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SkiGame
{
    public class ControlsHint : MonoBehaviour
    {
        public GameObject touchScreenControls;
        public GameObject keyboardControls;
        public float waitTime;
        public float fadeTime;

        private CanvasGroup cg;
        private bool fadingOut = false;
        /// <summary>
        /// Same string as SkiGameOptionsModal.ALWAYS_DISPLAY_MOBILE_HINT_KEY; the two must match
        /// for the saved toggle to reach this fade.
        /// </summary>
        private const string ALWAYS_ALLOW_MOBILE_TOGGLE_KEY = "SkiGame_AlwaysDisplay_MobileControls";
        public float alwaysVisibleAlpha = 0.5f;
        /// <summary>
        /// Becomes true only when the DOTween fade completes; until then
        /// ToggleMobileHintAlwaysVisible returns without changing alpha.
        /// </summary>
        private bool completedFadeOut = false;

        private void Awake()
        {
            // Static event subscriptions, removed again in OnDestroy so a destroyed hint is no
            // longer called.
            Player.OnPlayerMovementDetected += FadeOutHint;
            SkiGameController.OnReset += Reset;
            cg = GetComponent<CanvasGroup>();
            cg.alpha = 1f;

            bool mobileControls = SystemInfo.deviceType == DeviceType.Handheld;
            touchScreenControls.SetActive(mobileControls);
            keyboardControls.SetActive(!mobileControls);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Reset()
        {
            cg.alpha = 1f;
            // Clearing the flag lets the next movement event start a new fade; FadeOutHint ignores
            // movement while it is set.
            fadingOut = false;
            Show();
        }

        private void OnDestroy()
        {
            Player.OnPlayerMovementDetected -= FadeOutHint;
            SkiGameController.OnReset -= Reset;
        }

        private void FadeOutHint()
        {
            // OnPlayerMovementDetected may fire more than once; this guard lets only the first
            // call start a coroutine.
            if (fadingOut == false)
            {
                StartCoroutine(StartFadeout());
                fadingOut = true;
            }
        }
        
        public void ToggleMobileHintAlwaysVisible(bool alwaysVisible)
        {
            if(!completedFadeOut) { return; }
            cg.alpha = alwaysVisible ? alwaysVisibleAlpha : 0f;
        }

        private IEnumerator StartFadeout()
        {
            bool isMobile = SystemInfo.deviceType == DeviceType.Handheld;
            // The preference applies only on handheld devices; on desktop the hint always fades to
            // 0.
            bool alwaysVisible = isMobile && 
                StorageInterface.Storage.GetBool(
                ALWAYS_ALLOW_MOBILE_TOGGLE_KEY, 
                StorageInterface.LocationEventData.PlayerPrefs, 
                false);

            // Example: waitTime 3 and fadeTime 1 keep the hint fully visible for 3 seconds and
            // finish the fade after 4.
            yield return new WaitForSeconds(waitTime);

            

            cg.DOFade(alwaysVisible ? alwaysVisibleAlpha : 0f, fadeTime).OnComplete(() =>
            {
                completedFadeOut = true;
            });

        }
    }
}
