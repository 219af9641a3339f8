/*
 * Colors an image opaque or hidden depending on whether saved data marks the present at
 * presentIndex as collected. The Image is fetched on the first UpdateState call, which other code
 * must make. Trophy overrides this check.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class PresentCollectedIndicator : MonoBehaviour
    {
        public Color hiddenColor;
        public Color opaqueColor;

        protected Image sprite;

        [SerializeField]
        private int presentIndex;

        public virtual void UpdateState()
        {
            if (sprite == null)
            {
                sprite = GetComponent<Image>();
            }

            var collected = SkiGameSaveDataController.saveData.uniquePresentsCollected;
            sprite.color = collected[presentIndex] ? opaqueColor : hiddenColor;
        }
    }
}
