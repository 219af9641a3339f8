/*
 * Scrolls the main texture of each listed quad sideways every frame. Quads flagged as affected
 * have their speed scaled by how the controller's smoothed scroll speed compares with the first
 * difficulty level's speed.
 */
using UnityEngine;

namespace SkiGame
{
    public class ScrollingBackgroundTexture : MonoBehaviour
    {
        [System.Serializable]
        public class ScrollingQuad
        {
            public MeshRenderer renderer;
            public float scrollSpeed;
            public bool affectedByGameScrollSpeed;
        }
        public ScrollingQuad[] scrollingBGs;

        private void Update()
        {
            if (SkiGameController.instance.isPaused)
            {
                return;
            }

            if (SkiGameController.instance.tutorialModeEnabled)
            {
                return;
            }

            var trueScrollSpeed = SkiGameController.instance.difficultyLevels[0].scrollSpeed;
            // Equals 1 when the current speed matches the first level's; e.g. 6 against 4 gives
            // 1.5.
            var trueCurrentScrollSpeedMultiplier = SkiGameController.instance.GetCurrentScrollSpeedSmooth() / trueScrollSpeed * 1.0f;
            
            foreach (var scrollingQuad in scrollingBGs)
            {
                float currentX = scrollingQuad.renderer.material.mainTextureOffset.x;
                currentX += scrollingQuad.scrollSpeed * Time.deltaTime * (scrollingQuad.affectedByGameScrollSpeed ? trueCurrentScrollSpeedMultiplier : 1.0f);

                while (currentX > 1.0f) currentX--;
                while (currentX < -1.0f) currentX++;

                // After x is brought into -1..1 by whole steps, it is written back with y forced
                // to zero.
                scrollingQuad.renderer.material.mainTextureOffset = new Vector2(currentX, 0.0f);
            }
        }
    }
}
