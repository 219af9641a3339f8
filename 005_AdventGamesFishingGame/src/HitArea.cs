/*
 * Tests each frame whether this rect overlaps the fish rect vertically and tints its image to show
 * a hit; the super reel uses the same test to judge attempts and to re-place the meters.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.FishingGame
{
    public class HitArea : MonoBehaviour
    {
        public bool isActive = true;
        [SerializeField] private RectTransform fishRect;
        [SerializeField] private Image hitAreaImage;
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color hitColor;

        private RectTransform _rect;

        private void Start()
        {
            _rect = GetComponent<RectTransform>();
        }

        private void Update()
        {
            hitAreaImage.color = checkHit() ? hitColor : defaultColor;
        }

        /// <summary>
        /// Takes each span as anchoredPosition.y up to y plus height and ignores x. Example: spans
        /// 0 to 50 and 40 to 70 overlap, while 0 to 50 and 50 to 80 only touch and do not.
        /// </summary>
        bool IsOverlapping(RectTransform a, RectTransform b)
        {
            // Get vertical bounds (assuming anchoring top and bottom)
            float aTop = a.anchoredPosition.y;
            float aBottom = aTop + a.rect.height;

            float bTop = b.anchoredPosition.y;
            float bBottom = bTop + b.rect.height;

            // Check vertical overlap
            return aTop < bBottom && aBottom > bTop;
        }

        public bool checkHit()
        {
            return IsOverlapping(_rect, fishRect);
        }
    }
}
