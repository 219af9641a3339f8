/*
 * Animated obstacle that also plays its sound immediately on each qualifying contact, on top of
 * AnimatedObstacle's handling.
 */
using UnityEngine;

namespace SkiGame
{
    public class CloudObstacle : AnimatedObstacle
    {
        protected override void HandlePlayerCollision(Collision2D collision, Player player)
        {
            // There is no Idle or destroyed check, so this repeats on every collision-stay step.
            if (player.collideWithObstacles && !player.isInvincible)
                SkiGameController.instance.sfxManager.PlaySound(soundToPlayKey);
            base.HandlePlayerCollision(collision, player);
        }
    }
}
