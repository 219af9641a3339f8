/*
 * Shows or hides a category button's highlight image, swapping its sprite when a selected sprite
 * is assigned, and dispatches the first-column selection sound event on select.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Builder
{
    public class BuilderCategoryButton : MonoBehaviour
    {
        public Image selected;
        public Button button;
        public Image icon;
        public Sprite selectedSprite;
        public Sprite unselectedSprite;

        public void Select()
        {
            if (selectedSprite)
                selected.sprite = selectedSprite;
            selected.gameObject.SetActive(true);
            EventManager.instance.DispatchEvent(BuilderSFX.FIRST_COLUMN_SELECT, null);
        }

        public void Unselect()
        {
            // Gated on selectedSprite, so without one the highlight keeps its current sprite in
            // both states.
            if (selectedSprite)
                selected.sprite = unselectedSprite == null ? null : unselectedSprite;
            selected.gameObject.SetActive(false);
        }
    }
}
