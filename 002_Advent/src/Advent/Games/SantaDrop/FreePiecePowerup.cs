/*
 * Drives a power-up that is spent when a free piece is dropped. Awake subscribes to the static
 * PieceDropper.onPieceDropped event, and OnDestroy unsubscribes so the static event holds no
 * handler from a destroyed object. OnClick arms the power-up and freezes its animator. The next
 * dropped piece of type -1 spends it and turns the animator back on.
 */
using UnityEngine;

namespace Advent.Games.SantaDrop
{
    public class FreePiecePowerup : Powerup
    {

        Animator myAnimator;

        protected override void Awake()
        {
            base.Awake();

            myAnimator = GetComponent<Animator>();

            PieceDropper.onPieceDropped += OnPieceDropped;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            PieceDropper.onPieceDropped -= OnPieceDropped;
        }

        private void Update()
        {
            // Recomputed every frame, so the usable animation plays only while the power-up can be
            // used but has not yet been armed.
            if (isUsable && !isActive)
            {
                myAnimator.SetBool("isUsable", true);
            }
            else
            {
                myAnimator.SetBool("isUsable", false);
            }
        }

        void OnPieceDropped(GamePiece gamePiece)
        {
            // Only a drop of type -1 while armed counts as a use. Other drops leave the power-up
            // armed.
            if (gamePiece.Type == -1 && isActive)
            {
                OnPowerupUsed();
            }
        }

        protected override void OnPowerupUsed()
        {
            base.OnPowerupUsed();
            myAnimator.enabled = true;
        }

        public override void OnClick()
        {
            if (!isUsable) return;

            // A second click while already armed does nothing, so ActivatePowerup is raised once
            // per arming.
            if (!isActive)
            {
                // Disabling the Animator holds the icon in its current pose until OnPowerupUsed
                // turns it back on.
                myAnimator.enabled = false;

                ActivatePowerupIcon();

                isActive = true;

                ActivatePowerup.Invoke();
            }
        }
    }
}
