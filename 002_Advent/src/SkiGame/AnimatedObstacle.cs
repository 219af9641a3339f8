/*
 * Obstacle that plays a hit animation and an optional delayed sound when the player strikes it
 * while its animator is in the Idle state. It can also remove itself by disabling its colliders,
 * and return to the pool after a delay. Base Obstacle handling runs after every contact whatever
 * the animation outcome, so a non-invincible player still registers a hit. ResetPoolableObject
 * re-enables colliders, cancels pending coroutines, clears the destroyed flag and fires the
 * Restore trigger, so a pooled instance starts fresh.
 */
using System.Collections;
using UnityEngine;

namespace SkiGame
{
    public class AnimatedObstacle : Obstacle
    {
        public Animator animator;
        public bool destructible;
        public bool playImpactSoundIfPlayerInvincible;

        public string soundToPlayKey = string.Empty;
        public float soundToPlayDelay = 0.5f;
        public float returnToPoolDelay = 0.5f;

        private static readonly int _triggerHit = Animator.StringToHash("TriggerHit");
        private static readonly int _triggerRestore = Animator.StringToHash("Restore");

        /// <summary>
        /// Set after the first hit on a destructible obstacle; blocks further animated reactions
        /// until the object is reset.
        /// </summary>
        private bool destroyed;
        public bool returnToPool;

        protected override void HandlePlayerCollision(Collision2D collision, Player player)
        {
            if (player.collideWithObstacles && !destroyed)
            {
                // OnCollisionStay2D fires on every physics step of a contact, so reacting only in
                // Idle keeps the hit animation and sound from retriggering while one is already
                // playing.
                if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    if (destructible)
                    {
                        DisableColliders();
                        destroyed = true;
                    }

                    if (playImpactSoundIfPlayerInvincible && player.isInvincible)
                        SkiGameController.instance.sfxManager.PlayHitSound();

                    if(!player.isInvincible)
                    {
                        animator.SetTrigger(_triggerHit);
                        StartCoroutine(PlaySoundWithDelay());
                        if(returnToPool)
                            StartCoroutine(WaitAndReturnToPool());
                    }
                }
            }
            base.HandlePlayerCollision(collision, player);
        }

        public override void ResetPoolableObject()
        {
            base.ResetPoolableObject();
            StopAllCoroutines();
            destroyed = false;
            animator.SetTrigger(_triggerRestore);
        }

        private IEnumerator PlaySoundWithDelay()
        {
            // An empty key ends the coroutine at once, without waiting for the delay.
            if (string.IsNullOrEmpty(soundToPlayKey)) yield break;
            yield return new WaitForSeconds(soundToPlayDelay);
            SkiGameController.instance.sfxManager.PlaySound(soundToPlayKey);
        }

        private IEnumerator WaitAndReturnToPool()
        {
            yield return new WaitForSeconds(returnToPoolDelay);
            // Obstacle does not override ReturnToPool, so this goes straight to the LevelObject
            // version.
            base.ReturnToPool();
        }
    }
}
