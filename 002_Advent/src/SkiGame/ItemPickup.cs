/*
 * Basic collectible: on player trigger contact it reports the collection, plays its keyed sound
 * and goes straight back to the pool. Solid collisions are ignored.
 */
using UnityEngine;

namespace SkiGame
{
    public class ItemPickup : LevelObject
    {
        public int value;
        /// <summary>
        /// An empty or null key silences the pickup.
        /// </summary>
        public string soundToPlayKey = "ITEM";

        [Header("Dynamic Difficulty Field")]
        public float currentDifficultyIncrease;
        public float minimumDifficultyIncrease;

        protected override void HandlePlayerCollision(Collision2D collision, Player player)
        {
            // Items have no collision component, so this is not possible.
            // Override this in child class if needed.
        }

        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
        {
            if (!player.collideWithItems) return;
            
            SkiGameController.instance.CollectItem(this);
            PlaySound();
            // Returns at once, unlike the animated subclasses, which wait for their animation.
            ReturnToPool();
        }

        protected void PlaySound()
        {
            if (!string.IsNullOrEmpty(soundToPlayKey))
                SkiGameController.instance.sfxManager.PlaySound(soundToPlayKey);
        }
    }
}
