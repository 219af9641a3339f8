using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// Picks one of two positions by aspect ratio: above the threshold the default position is
    /// used, otherwise the adjusted one.
    /// </summary>
    public class AdjustPositionByAspectRatio : AdjustByAspectRatio
    {
        /** Threshold for the aspect ratio to compare to for adjustment. The aspect ratio set as 1.5 is 4:3 and 3:2 (for tablets) as well. Set aspect ratio as 1.45 if you want
        /* rotate and other screens that have aspect ratio ~1.4  to have adjusted position as well
        */
        [SerializeField] float aspectRatioThreshold = 1.5f;
        
        /// <summary>
        /// Used for ratios above the threshold, for example 1920/1080 ≈ 1.78.
        /// </summary>
        [SerializeField] Vector3 defaultPosition;

        /// <summary>
        /// Used at or below the threshold, for example 4:3 ≈ 1.33.
        /// </summary>
        [SerializeField] Vector3 adjustedPosition;

        /// <summary>
        /// When set, the transform must be a RectTransform and useLocalPosition is ignored.
        /// </summary>
        [SerializeField] bool useRectTransformAnchoredPosition;

        [SerializeField] bool useLocalPosition;

        protected override void Adjust(float aspectRatio)
        {
            Vector3 adjustedPositionTo = aspectRatio > aspectRatioThreshold ? defaultPosition : adjustedPosition;
            if (!useRectTransformAnchoredPosition)
            {
                if (useLocalPosition)
                {
                    transform.localPosition = adjustedPositionTo;
                }
                else
                {
                    transform.position = adjustedPositionTo;
                }
            }
            else
            {
                (transform as RectTransform).anchoredPosition = adjustedPositionTo;
            }
        }
    }
}
