/*
 * Animated pickup that raises player health and reports through CollectHeart instead of
 * CollectItem. Apart from that it follows the same sequence: disable, then return to the pool
 * after the delay.
 */
using UnityEngine;

namespace SkiGame
{
    public class HealthPickup : AnimatedItemPickup
    {
        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
        {
            if (!player.collideWithItems) return;
            
            // Health rises before the controller hears of the pickup.
            player.IncreaseHealth();
            animator.SetTrigger(_triggerHit);
            SkiGameController.instance.CollectHeart(this);
            PlaySound();
            DisableColliders();
            if (disableSpriteRenderer) DisableSpriteRenderer();
            StopAllCoroutines();
            StartCoroutine(WaitAndReturnToPool());
        }
    }
}
