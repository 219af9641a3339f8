using UnityEngine;

namespace Advent.Games.SnowballFight
{
    /// <summary>
    /// Receives enemy snowballs through its trigger collider; each one that reaches it is removed
    /// and, unless throwing is frozen, costs a life.
    /// </summary>
    public class Player : SingletonBehaviour<Player>
    {
        private void OnTriggerEnter(Collider collision)
        {
            if (collision.TryGetComponent(out SnowballEnemy snowballEnemy))
            {
                Destroy(snowballEnemy.gameObject); // Destroy the Snowball if it hits the player trigger (don't call Shatter, that is reserved for player throws)
                if (SnowballFightManager.Instance.IsThrowingFrozen)
                    return; // Don't deduct hit point if throwing is frozen
                SnowballFightManager.Instance.HitPlayer();
            }
        }

    }
}
