/*
 * Base for pooled level objects. It filters physics stay callbacks down to player contacts and
 * forwards them to subclass handlers, and offers helpers for colliders and the sprite renderer.
 * Contacts are ignored while paused, in tutorial mode, or when the controller disallows collision
 * with this object. GetInstance activates the object on checkout. ReturnToPool resets it, hands it
 * to its pool, reparents it under the pool's storage transform, deactivates it and raises
 * ReturnedToPool. Init must set the pool before any return.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SkiGame
{
    public abstract class LevelObject : MonoBehaviour, IPoolable
    {
        protected LevelObjectPool pool;
        public LevelObjectPool Pool => pool;

        /// <summary>
        /// Prevents a double return: ReturnToPool sets it and GetInstance clears it.
        /// </summary>
        public bool insidePool;

        /// <summary>
        /// Marks colliders as switched off by TemporaryDisable, so ReturnToPool can restore them if
        /// the object is pooled mid-wait.
        /// </summary>
        private bool collidersTemporarilyDisabled;

        /// <summary>
        /// Static delegate invoked for every object returned to any pool.
        /// </summary>
        public static Action<LevelObject> ReturnedToPool;

        protected abstract void HandlePlayerTriggerCollision(Collider2D collision, Player player);
        protected abstract void HandlePlayerCollision(Collision2D collision, Player player);

        /// <summary>
        /// Stay callbacks fire on every physics step of a contact, so handlers must cope with
        /// repeated calls.
        /// </summary>
        public virtual void OnTriggerStay2D(Collider2D collision)
        {
            if (SkiGameController.instance.isPaused) return;
            if (SkiGameController.instance.tutorialModeEnabled) return;
            // Trigger contacts are recognised by the Player tag on the attached rigidbody; solid
            // contacts below go by the GameObject name.
            if (collision.attachedRigidbody.CompareTag("Player"))
            {
                if (!SkiGameController.instance.CollisionAllowedWithPlayer(this)) return;
                HandlePlayerTriggerCollision(collision, SkiGameController.instance.player);
            }
        }

        public virtual void OnCollisionStay2D(Collision2D collision)
        {
            if (SkiGameController.instance.isPaused) return;
            if (SkiGameController.instance.tutorialModeEnabled) return;
            if (collision.collider.gameObject.name == "Player")
            {
                if (!SkiGameController.instance.CollisionAllowedWithPlayer(this)) return;
                HandlePlayerCollision(collision, SkiGameController.instance.player);
            }
        }

        public void TemporaryDisable()
        {
            StartCoroutine(TemporaryDisableRoutine());
        }

        /// <summary>
        /// Colliders stay off for three seconds on the pausable timer, then come back on.
        /// </summary>
        IEnumerator TemporaryDisableRoutine()
        {
            DisableColliders();
            collidersTemporarilyDisabled = true;
            yield return PausableWaitForSeconds.Wait(3);
            collidersTemporarilyDisabled = false;
            EnableColliders();
        }

        public void EnableColliders()
        {
            // Only colliders on this GameObject are touched, not those on children.
            Collider2D[] cols = GetComponents<Collider2D>();
            foreach (Collider2D col in cols)
                col.enabled = true;
        }

        public void DisableColliders()
        {
            Collider2D[] cols = GetComponents<Collider2D>();
            foreach (Collider2D col in cols)
                col.enabled = false;
        }

        public void EnableSpriteRenderer()
        {
            if (TryGetComponent<SpriteRenderer>(out var spriteRend))
                spriteRend.enabled = true;
        }

        public void DisableSpriteRenderer()
        {
            if (TryGetComponent<SpriteRenderer>(out var spriteRend))
                spriteRend.enabled = false;
        }

        public virtual IPoolable GetInstance()
        {
            gameObject.SetActive(true);
            insidePool = false;
            return this;
        }

        public virtual void Init(LevelObjectPool pool)
        {
            this.pool = pool;
        }

        public virtual void ResetPoolableObject()
        {
            //Intended to be overriden when needed
        }

        public virtual void ReturnToPool()
        {
            if (insidePool) return;
            // Deactivating the GameObject below stops its coroutines, so a pending
            // TemporaryDisableRoutine would never re-enable the colliders; this restores them.
            if (collidersTemporarilyDisabled)
            {
                collidersTemporarilyDisabled = false;
                EnableColliders();
            }
            // Reset runs while the object is still active, before the pool receives it.
            ResetPoolableObject();
            pool.ReturnToPool(this);
            transform.parent = pool.storageTransform;
            gameObject.SetActive(false);
            insidePool = true;
            // Raised last, once the object is inactive and marked as pooled.
            ReturnedToPool?.Invoke(this);
        }
    }
}
