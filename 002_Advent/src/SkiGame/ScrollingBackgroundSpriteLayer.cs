/*
 * Spawns one sprite object per background sprite and moves them along the line from startPos to
 * endPos, each placed by a normalised position t. Start lays them end to end, with earlier entries
 * further along. Update advances every t. When a sprite passes the end it is heading for, Update
 * moves it next to the sprite at the other extreme, so the row wraps endlessly. Scrolling stops
 * while the game is paused or in tutorial mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SkiGame {
    public class ScrollingBackgroundSpriteLayer : MonoBehaviour {
        /// <summary>
        /// Runtime record for one spawned sprite; width is its world width along x, scale included.
        /// </summary>
        [System.Serializable]
        public class BackgroundSpriteElement {
            public GameObject gameObject;
            public SpriteRenderer spriteRenderer;
            public float width;
            // normalised position between start pos (t=0.0f) and end pos (t=1.0f)
            public float t;
        }
        
        [Header("Scroll Data")]
        public Vector3 startPos;
        public Vector3 endPos;
        public float scrollSpeed;
        public float speedMultiplier = 1.0f;

        [Header("Sprite Data")]
        public Vector3 spriteScale = Vector3.one;
        public Sprite[] backgroundSprites;
        public Vector3 spriteOffset;

        [Header("Debug")] 
        public bool drawDebugLines;

        public List<BackgroundSpriteElement> backgroundSpriteElements = new List<BackgroundSpriteElement>();

        void Start() {
            float totalWidth = 0.0f;
            
            for (int i = 0; i < backgroundSprites.Length; i++) {
                var go = new GameObject(string.Format("[BG Sprite] Sprite {0}", i));
                go.transform.localScale = spriteScale;

                var spriteRenderer = go.AddComponent<SpriteRenderer>();
                spriteRenderer.sprite = backgroundSprites[i];


                backgroundSpriteElements.Add(new BackgroundSpriteElement() {
                    gameObject = go,
                    spriteRenderer = spriteRenderer,
                    width = spriteRenderer.localBounds.size.x * go.transform.localScale.x
                });
                totalWidth += spriteRenderer.localBounds.size.x * go.transform.localScale.x;
            }

            float totalDistance = (endPos - startPos).magnitude;
            
            // Walks backwards from the last sprite, whose t stays at its default 0. Each earlier
            // sprite sits further along by its own width as a fraction of the track; e.g. widths 4
            // then 2 on a 20-unit track give the first sprite t 0.2.
            for (int i = backgroundSpriteElements.Count - 2; i >= 0; i--) {
                float tOffset = backgroundSpriteElements[i].width / totalDistance;
                backgroundSpriteElements[i].t = backgroundSpriteElements[i + 1].t + tOffset;
            }
        }

        void Update() {
            float totalDistance = (endPos - startPos).magnitude;

            // Skips frames where the track is too short, since t steps are divided by its length.
            if (totalDistance < 0.0001f) {
                return;
            }

            if (SkiGameController.instance.isPaused) {
                return;
            }

            if (SkiGameController.instance.tutorialModeEnabled) {
                return;
            }
            
            // Multiplying by totalDistance and then dividing it out below means t moves by the
            // smoothed speed times speedMultiplier per second; e.g. 0.2 × 1 over 0.02 s gives
            // 0.004.
            scrollSpeed = SkiGameController.instance.GetCurrentScrollSpeedSmooth() * totalDistance * speedMultiplier;

            
            float t_direction = (scrollSpeed * Time.deltaTime) / totalDistance;

            for (int i = 0; i < backgroundSpriteElements.Count; i++) {
                var e = backgroundSpriteElements[i];
                // Moving forward, a sprite past t 1 jumps behind the sprite with the smallest t;
                // moving backward, one below t 0 jumps ahead of the largest.
                if (t_direction >= 0.0f) {
                    if (e.t > 1.0f) {
                        int lastIndex = -1;
                        // Starts above any real t so the first element is always picked; the list
                        // cannot be empty inside this loop.
                        float lastT = int.MaxValue;
                        float lastW = 0.0f;
                        for (int j = 0; j < backgroundSpriteElements.Count; j++) {
                            var e2 = backgroundSpriteElements[j];
                            if (e2.t < lastT) {
                                lastIndex = j;
                                lastT = e2.t;
                                lastW = e2.width;
                            }
                        }

                        // Centres are spaced by half of each width so the edges touch; e.g.
                        // trailing t 0.1, widths 2 and 4, track 20 gives 0.1 - 3/20 = -0.05.
                        e.t = backgroundSpriteElements[lastIndex].t - ((lastW + e.width) / 2.0f) / totalDistance;
                    }
                } else {
                    if (e.t < 0.0f) {
                        int lastIndex = -1;
                        float lastT = int.MinValue;
                        float lastW = 0.0f;
                        for (int j = 0; j < backgroundSpriteElements.Count; j++) {
                            var e2 = backgroundSpriteElements[j];
                            if (e2.t > lastT) {
                                lastIndex = j;
                                lastT = e2.t;
                                lastW = e2.width;
                            }
                        }
                        
                        e.t = backgroundSpriteElements[lastIndex].t + ((lastW + e.width) / 2.0f) / totalDistance;
                    }
                }   
            }

            for (int i = 0; i < backgroundSpriteElements.Count; i++) {
                var e = backgroundSpriteElements[i];
                // Position uses t from before this frame's step; LerpUnclamped lets sprites sit
                // beyond either end of the segment.
                e.gameObject.transform.position = Vector3.LerpUnclamped(startPos, endPos, e.t);
                e.t += t_direction;
            }
        }
    }

}
