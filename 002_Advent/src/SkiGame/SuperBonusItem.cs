/*
 * Animated pickup that raises the shared bonus-item event before the normal animated pickup,
 * without BonusItem's random tint.
 */
using UnityEngine;

namespace SkiGame
{
    public class SuperBonusItem : AnimatedItemPickup
    {
        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
        {
            if (!player.collideWithItems) return;

            BonusItem.OnBonusItemCollected();
            base.HandlePlayerTriggerCollision(collision, player);
        }
    }
}
