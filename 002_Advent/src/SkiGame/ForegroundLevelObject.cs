/*
 * Level object that ignores all player contact, solid and trigger alike.
 */
using UnityEngine;

namespace SkiGame
{
    public class ForegroundLevelObject : LevelObject
    {
        protected override void HandlePlayerCollision(Collision2D collision, Player player) { }

        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player) { }
    }
}
