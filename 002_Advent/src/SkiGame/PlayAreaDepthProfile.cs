using UnityEngine;

namespace SkiGame
{
    // A depth profile turns one position on the ramp into the rest of the look:
    // how big the player is, which renderers draw in front, and how fast obstacles
    // ride there.
    [CreateAssetMenu(fileName = "PlayAreaDepthProfile", menuName = "SkiGame/Play Area Depth Profile")]
    public class PlayAreaDepthProfile : ScriptableObject
    {
        [Header("Vertical Range")]
        public float minY = -10f;
        public float maxY = 10f;

        /// <summary>
        /// Min and Max tolerate minY and maxY being entered in either order.
        /// </summary>
        public float Min => Mathf.Min(minY, maxY);
        public float Max => Mathf.Max(minY, maxY);

        [Header("Depth Scale")]
        public float nearScale = 1f;
        public float farScale = 0.6f;

        [Header("Obstacle Speed")]
        [Min(0f)]
        public float farSpeedMultiplier = 1f;

        [Header("Render Sorting")]
        public int nearSortingOrder = 100;
        public int farSortingOrder = 10;

        [Header("Lane Collision")]
        [Min(0f)]
        public float laneCollisionBuffer = 0.5f;
        public bool drawLaneCollisionDebug;

        public float ScaleAt(float t)
        {
            return Mathf.Lerp(nearScale, farScale, t);
        }

        /// <summary>
        /// Speed factor for an obstacle at the given depth, from the far-to-near scale ratio
        /// and the far speed multiplier.
        /// </summary>
        public float SpeedFactorAt(float t)
        {
            // Guards the division below; a zero near scale leaves obstacle speed unscaled.
            if (Mathf.Approximately(nearScale, 0f))
            {
                return 1f;
            }

            // Example: farScale 0.6, nearScale 1 and multiplier 1 give 0.6, so obstacles at the
            // far end ride at 60% speed and at t 0.5 at 80%.
            float depthScaleFactor = farScale / nearScale * farSpeedMultiplier;
            return Mathf.Lerp(1f, depthScaleFactor, t);
        }

        /// <summary>
        /// Two Y positions count as the same lane when they are within the lane collision buffer.
        /// </summary>
        public bool IsSameLane(float aY, float bY)
        {
            // The buffer is inclusive, so a gap exactly equal to it still counts as the same lane.
            return Mathf.Abs(aY - bY) <= laneCollisionBuffer;
        }

        public int SortingOrderAt(float t)
        {
            // Example: near 100, far 10 and t 0.5 give 55, so nearer positions draw in front.
            return Mathf.RoundToInt(Mathf.Lerp(nearSortingOrder, farSortingOrder, t));
        }

        public void ApplySortingOrder(SpriteRenderer[] renderers, float t)
        {
            if (renderers == null)
            {
                return;
            }

            int sortingOrder = SortingOrderAt(t);

            for (int i = 0; i < renderers.Length; i++)
            {
                // Destroyed or unassigned renderers are skipped instead of throwing.
                if (renderers[i])
                {
                    renderers[i].sortingOrder = sortingOrder;
                }
            }
        }
    }
}
