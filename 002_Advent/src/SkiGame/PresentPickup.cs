/*
 * Animated present that takes its sprite and point value from the controller's presents list each
 * time it is reset. Without the Santa hat each present picks a random type. While the hat is worn,
 * every present shares one type held in a static field. On collection it passes its type index to
 * CollectPresent, then runs the usual disable-then-delayed-return sequence.
 */
using UnityEngine;

namespace SkiGame
{
    public class PresentPickup : AnimatedItemPickup
    {
        private SpriteRenderer spriteRenderer;
        private int presentType;
        /// <summary>
        /// Shared by all instances; -1 means no type is locked. Its default of 0 counts as a locked
        /// type if the first selection happens while the hat is worn.
        /// </summary>
        private static int lockedType;
        [SerializeField]
        private PresentTypeData defaultType;

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public override void Init(LevelObjectPool pool)
        {
            base.Init(pool);
            // Calls Awake again so spriteRenderer is set by the time Init returns.
            Awake();
        }

        public void BecomeRandomPresent()
        {
            PresentTypeData data;
            // Any exception falls back to defaultType; e.g. an empty presents array makes
            // Random.Range(0, 0) return 0 and the index throw.
            try
            {
                SelectPresentType();
                data = SkiGameController.instance.presents[presentType];
            }
            catch (System.Exception)
            {
                data = defaultType;
            }

            spriteRenderer.sprite = data.sprite;
            // Overwrites the inspector value, so that value holds only until the first reset.
            value = data.pointValue;
        }

        private void SelectPresentType()
        {
            if (!SkiGameController.instance.player.IsWearingSantaHat)
            {
                lockedType = -1;
                presentType = Random.Range(0, SkiGameController.instance.presents.Length);
                return;
            }

            if (lockedType == -1)
                lockedType = Random.Range(0, SkiGameController.instance.presents.Length);

            presentType = lockedType;
        }

        public override void ResetPoolableObject()
        {
            base.ResetPoolableObject();
            BecomeRandomPresent();
        }

        protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
        {
            if (!player.collideWithItems) return;

            SkiGameController.instance.CollectPresent(this, presentType);
            animator.SetTrigger(_triggerHit);
            PlaySound();
            DisableColliders();
            if (disableSpriteRenderer) DisableSpriteRenderer();
            StopAllCoroutines();
            StartCoroutine(WaitAndReturnToPool());
        }
    }
}
