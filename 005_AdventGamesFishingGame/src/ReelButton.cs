/*
 * Starts a reel from the button, or from the space key while the button is enabled; between the
 * super reel start and end events it sends a super reel attempt instead of a normal reel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Advent.Core;

namespace Advent.Games.FishingGame
{
    public class ReelButton : FishingGameButton
    {
        [SerializeField] private Sprite superReelImage;

        private bool isSuperReel = false;
        /// <summary>
        /// Mirrors the Enable and Disable overrides, so the space key works only while the button
        /// is enabled.
        /// </summary>
        private bool isActive = false;

        void Start()
        {
            EventManager.instance.AddEventListener("FishingGame_Start_Super_Reel", this.EnableSuperReel);
            EventManager.instance.AddEventListener("FishingGame_End_Super_Reel", this.DisableSuperReel);
        }

        void OnDestroy()
        {
            EventManager.instance.RemoveEventListener("FishingGame_Start_Super_Reel", this.EnableSuperReel);
            EventManager.instance.RemoveEventListener("FishingGame_End_Super_Reel", this.DisableSuperReel);
        }

        private void EnableSuperReel(object e)
        {
            SetSuperReelStatus(true);
        }

        private void DisableSuperReel(object e)
        {
            SetSuperReelStatus(false);
        }

        void Update()
        {
            if (isActive)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    Reel();
                }
            }
        }

        public void SetSuperReelStatus(bool active)
        {
            isSuperReel = active;

            // Ending super reel mode sets disabledSprite, whatever the button's enabled state.
            image.sprite = active ? superReelImage : disabledSprite;
        }

        /// <summary>
        /// An attempt goes to the super reel panel, which judges the hit; a normal reel sends
        /// false, which the game manager treats as a plain reel and the UI manager uses to disable
        /// the reel buttons.
        /// </summary>
        public void Reel()
        {
            if (isSuperReel)
            {
                // Stop the fishing process and open the Super Reel panel
                EventManager.instance.DispatchEvent("FishingGame_Super_Reel_Attempt", null);
            }
            else
            {
                // Handles the animation complete and reward scripts
                EventManager.instance.DispatchEvent("FishingGame_Reel", false);
            }
        }

        public override void Enable()
        {
            base.Enable();
            isActive = true;
        }

        public override void Disable()
        {
            base.Disable();
            isActive = false;
        }
    }
}
