/*
 * An incoming snowball that, once created, tweens toward the player over a random duration and is
 * destroyed when a new game starts. Shatter stops the flight and leaves a shatter effect that
 * removes itself later; destroying the snowball is left to the caller.
 */
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    /// <summary>
    /// Allows the snowballs to only exist for the game Duration
    /// </summary>
    public class SnowballEnemy : MonoBehaviour
    {
        /// <summary>
        /// Flight time in seconds, drawn between x and y.
        /// </summary>
        [SerializeField] private Vector2 snowballFlightDuration = new Vector2(1f, 2f);
        [SerializeField] private Ease snowballFlightEase = Ease.OutQuad;

        [Header("Shatter")]
        [SerializeField] private GameObject shatterAnimationPrefab;
        [SerializeField] private float shatterAnimationLifeTime = 3f;

        /// <summary>
        /// Kept with auto-kill off so the reference stays valid after the tween finishes; it is
        /// killed only through SafelyKillTween.
        /// </summary>
        private Tween flyingTween;

        private void Awake()
        {
            SnowballFightManager.OnNewGame += SnowballFightManager_OnNewGame;

            // Start Snowball flight & set game over time
            float snowballFlightDuration = Random.Range(this.snowballFlightDuration.x, this.snowballFlightDuration.y);
            // The player's position is read once here, so the snowball flies to where the player
            // was at spawn.
            flyingTween = transform.DOMove(Player.Instance.transform.position,
                snowballFlightDuration).SetEase(snowballFlightEase).SetAutoKill(false);
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnNewGame -= SnowballFightManager_OnNewGame;
            SafelyKillTween();
        }

        private void SafelyKillTween()
        {
            if (flyingTween != null)
            {
                flyingTween.Kill();
                // Clearing the reference means Shatter followed by OnDestroy kills the tween just
                // once.
                flyingTween = null;
            }
        }

        private void SnowballFightManager_OnNewGame(int startingLives)
        {
            Destroy(gameObject);
        }


        internal void Shatter()
        {
            SafelyKillTween();

            if (shatterAnimationPrefab == null)
                return;

            GameObject shatterObject = Instantiate(shatterAnimationPrefab, transform.position, Quaternion.identity);
            Destroy(shatterObject, shatterAnimationLifeTime);
        }

    }
}
