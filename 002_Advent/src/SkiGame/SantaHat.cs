/*
 * Animated pickup that reports through CollectSantaHat and makes the player invincible. It then
 * disables itself and returns to the pool after the delay.
 */
using UnityEngine;

namespace SkiGame
{
    public class SantaHat : AnimatedItemPickup
    {
        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
        {
            if (!player.collideWithItems) return;
            SkiGameController.instance.CollectSantaHat(this);
            animator.SetTrigger(_triggerHit);
            // The check comes before BecomeInvincible, so the sound plays only if the player was
            // already invincible.
            if (player.isInvincible) PlaySound();
            player.BecomeInvincible();
            DisableColliders();
            if (disableSpriteRenderer) DisableSpriteRenderer();
            StopAllCoroutines();
            StartCoroutine(WaitAndReturnToPool());
        }
    }
}
