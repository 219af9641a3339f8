using UnityEngine;

namespace SkiGame
{
    /// <summary>
    /// Tags a level object as a parallax background layer with its own speed factor and
    /// spawn point.
    /// </summary>
    public class ParallaxLevelObject : MonoBehaviour
    {
        public Vector3 spawnStart;
        public float speedFactor = 1f;

        private SpriteRenderer[] renderers;
        public SpriteRenderer[] Renderers
        {
            get
            {
                if (renderers == null)
                {
                    renderers = GetComponentsInChildren<SpriteRenderer>(true);
                }
                return renderers;
            }
        }
        /// <summary>
        /// Sets the speed factor and records the current position as the spawn start.
        /// </summary>
        public void Configure(float speedFactor)
        {
            this.speedFactor = speedFactor;
            // Records where the object sits now, so call this after positioning it.
            spawnStart = transform.position;
        }
    }
}
