/*
 * A thrown player snowball that removes itself when a new game starts; whatever destroys it, it
 * leaves a shatter animation where it was.
 */
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    /// <summary>
    /// Allows the snowballs to only exist for the game Duration
    /// </summary>
    public class SnowBallPlayer : MonoBehaviour
    {
        [Header("Tweakbles")]
        [SerializeField] protected GameObject shatterAnimationPrefab;

        private void Awake()
        {
            // The event is static, so the handler is removed again in OnDestroy.
            SnowballFightManager.OnNewGame += SnowballFightManager_OnNewGame;
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnNewGame -= SnowballFightManager_OnNewGame;
            SpawnShatterAnimation();
        }
        private void SnowballFightManager_OnNewGame(int startingLives)
        {
            Destroy(gameObject);
        }
        private void SpawnShatterAnimation()
        {
            // Without a prefab nothing is spawned.
            if (shatterAnimationPrefab)
            {
                GameObject animation = Instantiate(shatterAnimationPrefab);
                animation.transform.position = transform.position;
            }
        }


    }
}
