/*
 * Sets local scale from the aspect ratio. With the default threshold of 1.4, 16:9 (1.78) uses
 * defaultScale and 4:3 (1.33) uses adjustedScale.
 */
using UnityEngine;

namespace Advent.Core
{
    public class AdjustScaleByAspectRatio : AdjustByAspectRatio
    {
        [SerializeField] float aspectRatioThreshold = 1.4f;
        
        [SerializeField] Vector3 defaultScale;

        [SerializeField] Vector3 adjustedScale;

        protected override void Adjust(float aspectRatio)
        {
            transform.localScale = aspectRatio > aspectRatioThreshold ? defaultScale : adjustedScale;
        }
    }
}
