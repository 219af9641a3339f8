using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// An onboarding panel that keeps itself inside its parent's rectangle, so it stays on screen
    /// whatever the screen's aspect ratio.
    /// </summary>
    public class OnboardingPanel : MonoBehaviour
    {
        /// <summary>
        /// Moves the panel the least needed to fit inside its parent. Call it after the layout is
        /// up to date (Canvas.ForceUpdateCanvases) so the sizes are current.
        /// </summary>
        public void AdjustPosition()
        {
            RectTransform panel = this.GetRectTransform();
            RectTransform parent = panel != null ? panel.parent as RectTransform : null;
            if (panel == null || parent == null)
            {
                return;
            }

            Rect bounds = parent.rect;
            Rect own = panel.rect;
            Vector3 position = panel.localPosition;

            position.x = Fit(position.x, own.xMin, own.xMax, bounds.xMin, bounds.xMax);
            position.y = Fit(position.y, own.yMin, own.yMax, bounds.yMin, bounds.yMax);

            panel.localPosition = position;
        }

        /// <summary>
        /// Shifts position so that [position+min, position+max] lies inside [boundsMin, boundsMax];
        /// a panel larger than the bounds is centred.
        /// </summary>
        private static float Fit(float position, float min, float max, float boundsMin, float boundsMax)
        {
            if (max - min > boundsMax - boundsMin)
            {
                return (boundsMin + boundsMax) / 2f - (min + max) / 2f;
            }
            if (position + min < boundsMin)
            {
                return boundsMin - min;
            }
            if (position + max > boundsMax)
            {
                return boundsMax - max;
            }
            return position;
        }
    }
}
