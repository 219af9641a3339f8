/*
 * Plays an animated pickup: on player trigger contact it fires the hit animation, reports the
 * collection, plays its sound and disables its colliders (and the sprite if disableSpriteRenderer
 * is set). It then returns itself to the pool after returnToPoolDelay seconds through a coroutine.
 * An early ReturnToPool call cancels that pending delayed return first.
 */
using System.Collections;
using UnityEngine;

namespace SkiGame
{
    public class AnimatedItemPickup : ItemPickup
    {
        [Header("Animated Item")]
        public Animator animator;
        public float returnToPoolDelay;
        public bool disableSpriteRenderer;

        /// <summary>
        /// Shared with subclasses, which set the same trigger in their own pickup handlers.
        /// </summary>
        protected static readonly int _triggerHit = Animator.StringToHash("TriggerHit");

        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
        {
            if (!player.collideWithItems) return;

            animator.SetTrigger(_triggerHit);
            SkiGameController.instance.CollectItem(this);
            PlaySound();
            DisableColliders();
            if (disableSpriteRenderer) DisableSpriteRenderer();
            // Clears any earlier delayed return so only one timer is running.
            StopAllCoroutines();
            StartCoroutine(WaitAndReturnToPool());
        }

        public override void ReturnToPool()
        {
            StopAllCoroutines();
            base.ReturnToPool();
        }

        protected IEnumerator WaitAndReturnToPool()
        {
            yield return new WaitForSeconds(returnToPoolDelay);
            base.ReturnToPool();
        }

        /// <summary>
        /// Undoes the colliders and sprite turned off during pickup, so a reused instance is
        /// visible and collectible again.
        /// </summary>
        public override void ResetPoolableObject()
        {
            EnableColliders();
            EnableSpriteRenderer();
        }
    }
}
