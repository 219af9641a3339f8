/*
 * Defines the tile kinds and highlight states for Mahjong tiles, and the tile component itself. A
 * tile's grid position sets its sprite draw order. Its highlight state picks a tint applied
 * through a child ApplyColorTint. FadeOut makes the tile unclickable and then fades all of its
 * sprites to transparent over time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.Mahjong
{
    /// <summary>
    /// There are 42 tile kinds numbered from 1, so the default value 0 matches no named member.
    /// </summary>
    public enum MahjongTileType
    {
        tile1 = 1,
        tile2 = 2,
        tile3 = 3,
        tile4 = 4,
        tile5 = 5,
        tile6 = 6,
        tile7 = 7,
        tile8 = 8,
        tile9 = 9,
        tile10 = 10,
        tile11 = 11,
        tile12 = 12,
        tile13 = 13,
        tile14 = 14,
        tile15 = 15,
        tile16 = 16,
        tile17 = 17,
        tile18 = 18,
        tile19 = 19,
        tile20 = 20,
        tile21 = 21,
        tile22 = 22,
        tile23 = 23,
        tile24 = 24,
        tile25 = 25,
        tile26 = 26,
        tile27 = 27,
        tile28 = 28,
        tile29 = 29,
        tile30 = 30,
        tile31 = 31,
        tile32 = 32,
        tile33 = 33,
        tile34 = 34,
        tile35 = 35,
        tile36 = 36,
        tile37 = 37,
        tile38 = 38,
        tile39 = 39,
        tile40 = 40,
        tile41 = 41,
        tile42 = 42
    }
    public enum TileHighlightState
    {
        /// <summary>
        /// Default state: normal tile appearance
        /// </summary>
        Normal,
        /// <summary>
        /// Tile selected by player
        /// </summary>
        Selected,
        /// <summary>
        /// Tile used as a hint (e.g., potential match)
        /// </summary>
        Hint,
        /// <summary>
        /// Tile incorrectly selected (mismatched)
        /// </summary>
        Incorrect,
        /// <summary>
        /// Tile correctly matched
        /// </summary>
        Correct,
        /// <summary>
        /// SetHighlight shows this state with the grey tint.
        /// </summary>
        Hidden
    }
    public class MahjongTile : MonoBehaviour
    {
        public MahjongTileType id;
        public bool isMatched;
        public Vector3Int position;
        public GameObject Model;
        public Color originalColor;

        /// <summary>
        /// Sprites share one sorting order that SetSortingOrder computes from position.
        /// </summary>
        [SerializeField] private SpriteRenderer picture;
        [SerializeField] private SpriteRenderer shadow;
        [SerializeField] private SpriteRenderer border;

        Color WHITE = new Color(1f, 1f, 1f, 0.7f);
        Color GREY = new Color(0f, 0.2f, 0f, 0.4f);
        Color RED = new Color(0.8f, 0f, 0f, 0.5f);
        Color HINT = new Color(0.9764f, 0.7323f, 0f, 0.5019f);
        Color GREEN = new Color(0f, 0.75f, 0f, 0.4f);
        Color YELLOW = new Color(0.8f, 0.6f, 0.3f, 0.7f);
        /// <summary>
        /// Starts as Normal and changes only through SetHighlight.
        /// </summary>
        TileHighlightState currentState = TileHighlightState.Normal;
        public TileHighlightState GetCurrentState { get { return currentState; } }
        public bool GuideOn;
        ApplyColorTint tint;

        void Awake()
        {
            // Cached once here. SetHighlight depends on it and has nothing to call if no child
            // carries ApplyColorTint.
            tint = GetComponentInChildren<ApplyColorTint>();
        }
        public void SetPicture(Sprite sprite)
        {
            // Records the model's material color as originalColor before the face is changed.
            Color col = Model.GetComponent<Renderer>().material.color;
            originalColor = col;
            // A null sprite keeps the current face, but the sorting order is still refreshed.
            if (sprite != null)
            {
                picture.sprite = sprite;
            }
            SetSortingOrder();
        }
        public void SetSortingOrder()
        {
            // The layer (y) dominates, a lower z draws on top, and x breaks ties. For example,
            // position (3,2,4) gives 2000 + (100 - 40) + 3 = 2063.
            int order = position.y * 1000 + (100 - position.z * 10) + position.x;
            picture.sortingOrder = order;
            // The shadow uses only the layer term (2000 for y = 2), which puts it under that
            // layer's pictures whenever the z and x terms add up to more than zero.
            shadow.sortingOrder = position.y * 1000;
            border.sortingOrder = order;
        }
        public void SetHighlight(TileHighlightState state)
        {
            // The state is stored before tinting, so GetCurrentState reports it even for the
            // Normal case, which only hides the tint.
            currentState = state;
            switch (currentState)
            {
                case TileHighlightState.Normal:
                    tint.HideColor();
                    break;
                case TileHighlightState.Selected:
                    tint.ApplyColor(YELLOW);
                    break;
                case TileHighlightState.Hint:
                    tint.ApplyColor(HINT);
                    break;
                case TileHighlightState.Incorrect:
                    tint.ApplyColor(RED);
                    break;
                case TileHighlightState.Correct:
                    tint.ApplyColor(GREEN);
                    break;
                case TileHighlightState.Hidden:
                    tint.ApplyColor(GREY);
                    break;
                default:
                    break;
            }
        }
        public void FadeOut(float duration)
        {
            // Disable collider to prevent input
            var col = GetComponent<Collider>();
            // The collider is turned off before fading starts, so a vanishing tile cannot be
            // selected again.
            if (col != null) col.enabled = false;
            // The coroutine runs on this component, so Unity stops it if the tile's GameObject is
            // deactivated.
            StartCoroutine(FadeOutRoutine(duration));
        }
        IEnumerator FadeOutRoutine(float duration)
        {
            // Cache all SpriteRenderers (including children) and their starting alphas
            var renderers = GetComponentsInChildren<SpriteRenderer>(includeInactive: true);
            // Starting colors are captured once, so each frame scales the original alpha and not
            // an already faded one.
            var startColors = new Color[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
                startColors[i] = renderers[i].color;

            // If duration is zero or less, just set alpha to zero immediately
            if (duration <= 0f)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    var c = startColors[i]; c.a = 0f;
                    renderers[i].color = c;
                }
                yield break;
            }

            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // If duration is 0.5 and elapsed is 0.2, t is 0.6, so a starting alpha of 0.7
                // becomes 0.42. The last frame clamps t to 0 and leaves every sprite fully
                // transparent.
                float t = 1f - Mathf.Clamp01(elapsed / duration);  // 1 -> 0
                for (int i = 0; i < renderers.Length; i++)
                {
                    var c = startColors[i];
                    c.a = startColors[i].a * t;
                    renderers[i].color = c;
                }
                yield return null;
            }
        }
        void Update()
        {
        }
    }
}
