/*
 * Tracks progress toward a super reel across sessions: each catch completed with a true payload
 * adds one, saved to PlayerPrefs, and the button glows and becomes interactable once progress
 * reaches the cooldown. Activating it dispatches the super reel start, resets the saved progress
 * and disables the button.
 */
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

namespace Advent.Games.FishingGame
{
    public class SuperReelButton : FishingGameButton
    {
        [Header("Super Reel")]
        [SerializeField] private int cooldown;
        [SerializeField] private Image progressImage;
        [SerializeField] private Animator animator;
        [SerializeField] private CanvasGroup cg;

        /// <summary>
        /// Not capped at cooldown, so extra catches keep counting until activation resets it.
        /// </summary>
        private int currentProgress;

        private const string PROGRESS_KEY = "FishingGame_SuperReelProgress";

        void Start()
        {
            currentProgress = PlayerPrefs.GetInt(PROGRESS_KEY, 0);
            UpdateFillAmount();
            EventManager.instance.AddEventListener("FishingGame_Catch_Complete", OnCatchComplete);
        }

        void OnDestroy()
        {
            EventManager.instance.RemoveEventListener("FishingGame_Catch_Complete", OnCatchComplete);
        }

        void OnCatchComplete(object e)
        {
            // Ignore failed catches
            if (e is not bool || !((bool)e))
            {
                return;
            }

            currentProgress++;
            PlayerPrefs.SetInt(PROGRESS_KEY, currentProgress);

            UpdateFillAmount();

            // An alpha of 0.5 marks the state set by Disable, so a catch while the button is
            // disabled never makes it interactable.
            if (isSuperReelReady() && cg.alpha != 0.5f)
            {
                animator.SetBool("Glow", true);
                cg.interactable = true;
            }
            else
            {
                animator.SetBool("Glow", false);
                cg.interactable = false;
            }
        }

        public void ActivateSuperReel()
        {
            EventManager.instance.DispatchEvent("FishingGame_Start_Super_Reel", null);
            currentProgress = 0;
            PlayerPrefs.SetInt(PROGRESS_KEY, currentProgress);
            Disable();
            UpdateFillAmount();
        }

        public override void Enable()
        {
            base.Enable();
            cg.alpha = 1.0f;
            // Glow is only switched on here; Disable and OnCatchComplete are what turn it off.
            if (isSuperReelReady())
            {
                animator.SetBool("Glow", true);
                cg.interactable = true;
            }
            else
            {
                cg.interactable = false;
            }
        }

        public override void Disable()
        {
            base.Disable();
            cg.interactable = false;
            cg.alpha = 0.5f;
            animator.SetBool("Glow", false);
        }

        private bool isSuperReelReady()
        {
            return currentProgress >= cooldown;
        }

        private void UpdateFillAmount()
        {
            if (cooldown == 0)
            {
                progressImage.fillAmount = 1.0f;
                return;
            }

            // Example: cooldown 4 with progress 3 fills 0.75; progress 6 gives 1.5, which Lerp
            // clamps to 1.
            progressImage.fillAmount = Mathf.Lerp(0.0f, 1.0f, (float)currentProgress / cooldown);
        }

        /// <summary>
        /// Sets cooldown and progress to 0, which makes the button ready, and re-runs Enable only
        /// when the button is in its enabled state with alpha 1.
        /// </summary>
        public void Debug()
        {
            cooldown = 0;
            currentProgress = 0;
            UpdateFillAmount();

            if (cg.alpha == 1.0f)
            {
                Enable();
            }
        }
    }
}
