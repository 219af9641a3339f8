/*
 * Animated pickup that tints its sprite with one of four random colours and raises a static event
 * on collection before the normal animated pickup. The public static OnBonusItemCollected lets
 * other pickups raise the same event.
 */
using UnityEngine;

namespace SkiGame
{
    public class BonusItem : AnimatedItemPickup
    {
        public static Color[] colors = new Color[]
        {
            new Color(0f,1f,1f),//Cyan
            new Color(1f,0.6f,0f),//Orange
            new Color(1f,0.5f, 1f),//Purple
            new Color(0.6f,1f,0f)//Green
        };

        /// <summary>
        /// Awake runs once per instance, so a pooled object keeps its colour each time it is
        /// reused.
        /// </summary>
        private void Awake()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null)
                sr.color = colors[Random.Range(0, colors.Length)];
        }

        /// <summary>
        /// Static, so subscribers hear every bonus collection from any instance.
        /// </summary>
        public static event System.Action OnBonusItemCollectedEvent;

        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
        {
            if (!player.collideWithItems) return;

            OnBonusItemCollected();
            base.HandlePlayerTriggerCollision(collision, player);
        }

        public static void OnBonusItemCollected()
        {
            OnBonusItemCollectedEvent?.Invoke();
        }
    }
}
