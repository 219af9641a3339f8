/*
 * Sets the night or day sprite once in Start from DateModel.instance.isNight(). It isn't refreshed
 * if that value changes later.
 */
using Advent.Core;
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderWindow : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public Sprite daySprite;
        public Sprite nightSprite;

        void Start()
        {
            if (DateModel.instance.isNight())
            {
                spriteRenderer.sprite = nightSprite;
            }
            else
            {
                spriteRenderer.sprite = daySprite;
            }
        }
    }
}
