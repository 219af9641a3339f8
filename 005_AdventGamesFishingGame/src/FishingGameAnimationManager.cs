/*
 * Drives the angler and fish Animators through a cast, bite, reel and catch cycle, and passes on
 * animation events as EventManager events. Cast clears the state for each attempt. SendFishBite
 * queues a bite, which OnBite plays when the FishingGame_Fish_Bite event arrives. SetCatch chooses
 * the item and the fish's animator. Reel or ReelNothing let OnFightingOver play the catch
 * animation, and then OnCatchComplete releases the item and reports success. shouldCatch,
 * biteQueued and currentCatch are shared by these calls, so each attempt must start with Cast.
 */
using Advent.Core;
using UnityEngine;

namespace Advent.Games.FishingGame
{
    public class FishingGameAnimationManager : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private Animator fishAnimator;
        [SerializeField]
        private Animator[] surfacingFishAnimators;

        private bool shouldCatch = false;
        private bool biteQueued = false;
        private FishableObject currentCatch;

        void Start()
        {
            EventManager.instance.AddEventListener("FishingGame_Fish_Bite", OnBite);
        }

        void OnDestroy()
        {
            EventManager.instance.RemoveEventListener("FishingGame_Fish_Bite", OnBite);
        }

        public void SetCatch(FishableObject caughtItem)
        {
            currentCatch = caughtItem;
            // Swaps in the item's override controller so the fish animations match it. caughtItem
            // must not be null.
            fishAnimator.runtimeAnimatorController = caughtItem.animatorController;
        }

        //========================================
        //               Animations
        //========================================
        public void Cast()
        {
            animator.SetTrigger("Cast");

            // Clears the previous attempt's state so that a late bite, reel or catch from it has
            // no effect.
            shouldCatch = false;
            biteQueued = false;
            currentCatch = null;

            // Clears FishBite so that a bite trigger left from an earlier attempt cannot fire
            // right after the cast.
            animator.ResetTrigger("FishBite");
        }

        public void Bite() // Fish bites the bait
        {
            animator.SetTrigger("FishBite");
            EventManager.instance.DispatchEvent("FishingGame_Fish_Bite_SFX");
        }

        public void Reel()
        {
            shouldCatch = true;
        }

        public void ReelNothing()
        {
            // Clears the queued bite so a later FishingGame_Fish_Bite event does nothing. The
            // catch step then plays at once, and if no catch was set since Cast it is Catch_None.
            biteQueued = false;

            shouldCatch = true;
            OnFightingOver(); // Automatically end the fight as soon as user starts to reel
        }

        public void Release()
        {
            // With a null catch the switch value is null and falls to Release_None. The fish
            // animator is triggered only when there is a catch.
            switch (currentCatch?.releaseAnimationType)
            {
                case FishingAnimationType.EASY:
                    animator.SetTrigger("Release_Easy");
                    break;

                case FishingAnimationType.MEDIUM:
                    animator.SetTrigger("Release_Medium");
                    break;

                case FishingAnimationType.HARD:
                    animator.SetTrigger("Release_Hard");
                    break;

                case FishingAnimationType.RUBBISH:
                    animator.SetTrigger("Release_Rubbish");
                    break;

                case FishingAnimationType.FISH12:
                    animator.SetTrigger("Release_Fish12");
                    break;

                default:
                    animator.SetTrigger("Release_None");
                    break;
            }

            if (currentCatch != null)
            {
                fishAnimator.SetTrigger("Release");
            }
        }

        // Called as soon as the fight is over (only if successful)
        public void OnFightingOver() // CONNECTED TO EVENT
        {
            // The end of a fight does nothing unless Reel or ReelNothing came first in this
            // attempt.
            if (!shouldCatch)
            {
                return;
            }

            // Types without a case here, or no catch at all, play Catch_None.
            switch (currentCatch?.catchAnimationType)
            {
                case FishingAnimationType.EASY:
                    animator.SetTrigger("Catch_Easy");
                    break;

                case FishingAnimationType.MEDIUM:
                    animator.SetTrigger("Catch_Medium");
                    break;

                case FishingAnimationType.HARD:
                    animator.SetTrigger("Catch_Hard");
                    break;

                case FishingAnimationType.FISH12:
                    animator.SetTrigger("Catch_Fish12");
                    break;

                default:
                    animator.SetTrigger("Catch_None");
                    break;
            }

            if (currentCatch != null)
            {
                fishAnimator.SetTrigger("Catch");
            }
        }

        //========================================
        //           Animation Events
        //========================================
        public void OnReelStart()
        {
            EventManager.instance.DispatchEvent("FishingGame_Reel_SFX");
        }

        public void OnCastComplete()
        {
            EventManager.instance.DispatchEvent("FishingGame_Cast_Complete");
        }

        // Called once a catch animation has finished
        public void OnCatchComplete() // CONNECTED TO EVENT
        {
            // The release animation starts before completion is reported. success is true only
            // when a catch was set.
            Release();
            var success = currentCatch != null;
            EventManager.instance.DispatchEvent("FishingGame_Catch_Complete", success);
        }

        public void OnCatchSFX()
        {
            EventManager.instance.DispatchEvent("FishingGame_Catch_SFX");
        }

        public void OnSplashSFX()
        {
            EventManager.instance.DispatchEvent("FishingGame_Splash_SFX");
        }

        //========================================
        //            Fish Animations
        //========================================
        public void SendFishBite(bool bite) // CONNECTED TO EVENT
        {
            // With bite false the waiting pose and a surfacing fish still play, but OnBite ignores
            // the next bite event. surfacingFishAnimators must not be empty.
            this.biteQueued = bite;
            animator.SetBool("WaitingForFishBite", true);

            surfacingFishAnimators[Random.Range(0, surfacingFishAnimators.Length)].SetTrigger("Surface");
        }

        public void OnBite(object e)
        {
            // Plays at most once for each queued bite. WaitingForFishBite is cleared only here.
            if (biteQueued)
            {
                Bite();
                biteQueued = false;
                animator.SetBool("WaitingForFishBite", false);
            }
        }
    }
}
