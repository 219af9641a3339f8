/*
 * Switches a UI button between a usable and an unusable look. Enable and Disable swap the image
 * sprite, set interactable, and show or hide an optional arrow. Both are virtual so that derived
 * buttons can extend the switch.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.FishingGame
{
    public class FishingGameButton : MonoBehaviour
    {
        [SerializeField]
        protected Button button;
        [SerializeField]
        protected Image image;
        [SerializeField]
        protected Sprite enabledSprite;
        [SerializeField]
        protected Sprite disabledSprite;
        [SerializeField]
        protected GameObject arrow;

        public virtual void Enable()
        {
            image.sprite = enabledSprite;
            button.interactable = true;

            // Turn on the button arrow if there is one
            if (arrow)
            {
                arrow.SetActive(true);
            }
        }

        public virtual void Disable()
        {
            image.sprite = disabledSprite;
            button.interactable = false;

            // Turn off the button arrow if there is one
            if (arrow)
            {
                arrow.SetActive(false);
            }
        }
    }
}
