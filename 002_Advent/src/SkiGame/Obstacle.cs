/*
 * Solid obstacle that reports a hit when a non-invincible player who collides with obstacles
 * touches it. It re-enables its colliders when reset for reuse.
 */
using UnityEngine;

namespace SkiGame
{
    public class Obstacle : LevelObject
    {
        public override void ResetPoolableObject()
        {
            EnableColliders();
        }

        protected override void HandlePlayerCollision(Collision2D collision, Player player)
        {
            // Runs on every collision-stay step, so HitObstacle can be reached repeatedly during
            // one contact.
            if (!player.isInvincible && player.collideWithObstacles)
                SkiGameController.instance.HitObstacle(this);
        }

        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
        {
            // No trigger colliders on obstacles, so nothing to do here
        }
    }
}
