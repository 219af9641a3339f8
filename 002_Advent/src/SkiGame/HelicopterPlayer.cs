/*
 * Moves the player between two end positions using a one-dimensional velocity that is added into
 * movementT, driven each frame by Update from touch, mouse or Space input, with hold-to-rise and
 * tap-to-flap variants. MoveElevate and MoveFallByGravity change velocity and both finish in
 * MoveByPhysics, which clamps velocity, advances movementT and places the transform. Coroutines
 * run the obstacle stun with blinking sprites, the game-over bailout, and the Santa hat
 * invincibility with its optional background super mode. Pausing stops input handling and the
 * coroutine timers, and startMode holds the helicopter still after a reset until the first input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace SkiGame
{
    /// <summary>
    /// Helicopter overriden version of Player.
    /// </summary>
    public class HelicopterPlayer : Player
    {
        /// <summary>
        /// flapMode picks the input scheme: when false, holding the button adds elevate force every
        /// frame; when true, only the press frame adds a single flapForce impulse.
        /// </summary>
        [Header ("Movement Fields - Helicopter")]
        /// <summary>
        /// Flap mechanic for helicopter movement.
        /// </summary>
        // false = helicopter mechanic
        /// <summary>
        /// true = flap mechanic
        /// </summary>
        public bool flapMode = false;

        /// <summary>
        /// The elevate force of the helicopter going up.
        /// </summary>
        public float elevateForce;

        /// <summary>
        /// The elevate force of the helicopter going up. (SUPER MODE).
        /// </summary>
        public float superElevateForce;

        /// <summary>
        /// The flapping force when a flap is triggered.
        /// </summary>
        public float flapForce;

        /// <summary>
        /// The gravity while the helicopter is not going up.
        /// </summary>
        public float gravity;

        /// <summary>
        /// The gravity while the helicopter is not going up. (SUPER MODE).
        /// </summary>
        public float superGravity;

        /// <summary>
        /// The velocity.
        /// </summary>
        public float velocity;

        /// <summary>
        /// The minimum and maximum velocity while the helicopter is moving up and down.
        /// </summary>
        public Vector2 maxVelocity;

        /// <summary>
        /// The minimum and maximum velocity while the helicopter is moving up and down. (SUPER MODE).
        /// </summary>
        public Vector2 superMaxVelocity;

        /// <summary>
        /// True if start mode should be being used.
        /// Used for the helicopter to have zero gravity at the start of the game.
        /// </summary>
        public bool startMode;

        /// <summary>
        /// Position of velocity within maxVelocity on a 0 to 1 scale, eased toward its target at
        /// animationVelocitySmoothSpeed units per second by GetHelicopterAnimationVelocity.
        /// </summary>
        private float animationVelocity;
        public float animationVelocitySmoothSpeed;

        private bool hasTouchedScreen = false;

        /// <summary>
        /// Deactivated when the bailout sequence starts.
        /// </summary>
        [Header("Pilot Objects")]
        public GameObject[] pilotObjects;

        /// <summary>
        /// Both are optional because every use is null-checked; without the mover, the Santa hat
        /// skips the centring move and the super background.
        /// </summary>
        [Header("Powerup Mode")]
        public SuperHelicopterBGMove superBGMover;
        public HelicopterBonusModeItemLauncher superBGItemLauncher;

        /// <summary>
        /// Triggered on bailout and put back to its starting state by ResetState.
        /// </summary>
        [Header("Bailout")]
        public HelicopterPilotBailout bailoutAnimation;

        /// <summary>
        /// Initialisation.
        /// </summary>
        protected override void Awake()
        {
            // The subscriptions come after base.Awake. ResetState runs on every player reset, and
            // ReenableGravity runs on every movement event, where it only clears startMode.
            base.Awake();
            OnPlayerReset += ResetState;
            OnPlayerMovementDetected += ReenableGravity;
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            OnPlayerMovementDetected -= ReenableGravity;
        }

        /// <summary>
        /// Returns to the start state: velocity is zeroed, startMode is set so MoveByPhysics holds
        /// the helicopter still until input, the pilot is reset, the idle animation plays and every
        /// sprite renderer is shown again.
        /// </summary>
        private void ResetState()
        {
            velocity = 0;
            DisableGravity();
            bailoutAnimation.ResetPilot();

            animator.Play("SleighIdle");

            for (int i = 0; i < playerSpriteRenderers.Length; ++i)
            {
                playerSpriteRenderers[i].gameObject.SetActive(true);
            }
        }

        private void DisableGravity()
        {
            startMode = true;
        }

        /// <summary>
        /// Once startMode is false, MoveByPhysics stops zeroing velocity, so the helicopter starts
        /// moving from the next frame.
        /// </summary>
        private void ReenableGravity()
        {
            if (startMode)
            {
                startMode = false;
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        public override void Update()
        {
            // The animator freezes while paused, and depth is set before the early returns so
            // sorting stays right during a pause or the tutorial.
            animator.speed = paused ? 0 : 1;
            SetZToZDepth();

            if (paused) return;

            // While the tutorial is on, the player's input does not move the helicopter.
            if (SkiGameController.instance.tutorialModeEnabled) return;

            // Cleared every frame and set only by MoveElevate, so the event below fires only on
            // frames with elevate input.
            movementDetected = false;

            if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
            {
                // A touch on any UI object blocks the button for the whole frame, so tapping a
                // button does not also lift the helicopter.
                bool isPointerOverObject = false;

                Touch[] touches = Input.touches;
                for (int i = 0; i < touches.Length; ++i)
                {
                    isPointerOverObject |= UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touches[i].fingerId);
                }

                bool buttonDown, button;
                if (!isPointerOverObject)
                {
                    // On handheld devices Unity reports the primary touch as mouse button 0 by
                    // default, so these read the touch.
                    buttonDown = Input.GetMouseButtonDown(0);
                    button = Input.GetMouseButton(0);
                }
                else
                {
                    buttonDown = button = false;
                }

                // Flap mode reacts only on the press frame and hold mode on every held frame; all
                // other frames fall.
                if (flapMode && buttonDown)
                {
                    MoveElevate();
                }
                else if (!flapMode && button)
                {
                    MoveElevate();
                }
                else
                {
                    MoveFallByGravity();
                }
            }
            else
            {
                bool elevate = false;

                // Space works in both modes, but the mouse lifts only in hold mode and only when
                // it is not over UI, so flap mode on desktop uses Space alone.
                if (!flapMode && Input.GetKey(KeyCode.Space))
                {
                    elevate = true;
                }
                else if (flapMode && Input.GetKeyDown(KeyCode.Space))
                {
                    elevate = true;
                }
                else if (!flapMode && Input.GetMouseButton(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                {
                    elevate = true;
                }

                if (elevate)
                {
                    MoveElevate();
                }
                else
                {
                    MoveFallByGravity();
                }
            }

            // The event fires after the move. On the first input after a reset, MoveByPhysics has
            // already zeroed velocity under startMode, ReenableGravity then clears it, and motion
            // begins on the next frame.
            if (movementDetected)
            {
                InvokePlayerMovementDetectedEvent();
            }

            // Set again because the position changed during the move.
            SetZToZDepth();
        }

        /// <summary>
        /// With maxVelocity (-2, 2) and velocity 1 the target is 0.75; animationVelocity steps
        /// toward it by at most animationVelocitySmoothSpeed times deltaTime per call.
        /// </summary>
        private float GetHelicopterAnimationVelocity()
        {
            float targetNormalizedVelocity = Mathf.InverseLerp(maxVelocity.x, maxVelocity.y, velocity);
            animationVelocity = Mathf.MoveTowards(animationVelocity, targetNormalizedVelocity, animationVelocitySmoothSpeed * Time.deltaTime);
            return animationVelocity;
        }

        /// <summary>
        /// The player elevates due to player movement input.
        /// </summary>
        public void MoveElevate()
        {
            movementDetected = true;

            if (flapMode)
            {
                // A positive velocity is dropped to zero first, so the flap starts from zero or
                // from the current negative velocity; flapForce is added whole, while gravity is
                // scaled by deltaTime.
                if (velocity > 0)
                    velocity = 0f;

                velocity += flapForce + gravity * Time.deltaTime;
            }
            else
            {
                // Gravity is included, so the net lift is elevateForce plus gravity: elevateForce
                // 10 and gravity -4 add 6 velocity units per second. The super values apply while
                // the Santa hat is worn.
                float appliedForce = IsWearingSantaHat ? superElevateForce + superGravity : elevateForce + gravity;
                velocity += appliedForce * Time.deltaTime;
            }
            MoveByPhysics();
        }

        /// <summary>
        /// The player falls by gravity.
        /// </summary>
        public void MoveFallByGravity()
        {
            velocity += (IsWearingSantaHat ? superGravity : gravity) * Time.deltaTime;
            MoveByPhysics();
        }

        /// <summary>
        /// Used for applying the velocity and clamping it.
        /// </summary>
        public void MoveByPhysics()
        {
            // Zeroing before the clamp and the step holds the helicopter during stun, bailout and
            // startMode, while the position still follows movementT and
            // appliedMovementPositionOffset.
            if (!movementEnabled || startMode)
            {
                velocity = 0;
            }

            if (IsWearingSantaHat)
            {
                velocity = Mathf.Clamp(velocity, superMaxVelocity.x, superMaxVelocity.y);                
            }
            else
            {
                velocity = Mathf.Clamp(velocity, maxVelocity.x, maxVelocity.y);
            }
            // movementT is the 0 to 1 position between leftMovementPosition and
            // rightMovementPosition, so velocity is in movementT units per second.
            movementT += velocity * Time.deltaTime;
            movementT = Mathf.Clamp01(movementT);

            transform.position = Vector3.Lerp(leftMovementPosition + appliedMovementPositionOffset, rightMovementPosition + appliedMovementPositionOffset, movementT);

            // Reaching either end clears velocity so it does not build up against the limit. For
            // example, movementT 0.98 with velocity 3 and deltaTime 0.016 reaches 1.028, is
            // clamped to 1, and velocity becomes 0.
            if (movementT == 0f || movementT == 1f)
            {
                velocity = 0;
            }
        }

        /// <summary>
        /// When the player hits an obstacle, starts the impact sequence.
        /// </summary>
        public override void HitObstacle(Obstacle obstacle)
        {
            StartCoroutine(PerformImpactSequence(obstacle));
        }

        /// <summary>
        /// Runs in two phases. During stunTime the player cannot move and has no hit collider;
        /// during stunRecoveryTime movement returns but obstacles are still ignored, so a second
        /// hit cannot land until both phases end.
        /// </summary>
        protected override IEnumerator PerformImpactSequence(Obstacle obstacle)
        {
            movementEnabled = false;
            jumpingEnabled = false;
            collideWithObstacles = false;
            hitCollider.enabled = false;

            // Animate the helicopter being hit.
            bool isCloud = obstacle.GetType() == typeof(CloudObstacle);
            // The type check is an exact match. A cloud gets the lightning animation and no hit
            // sound.
            string triggerName = isCloud ? "TriggerLightning" : "TriggerHit";
            animator.SetTrigger(triggerName);

            if (!isCloud)
                SkiGameController.instance.sfxManager.PlayHitSound();

            yield return PausableFlashingAnimation(stunTime, 0.1f);

            movementEnabled = true;
            jumpingEnabled = true;
            hitCollider.enabled = true;

            yield return PausableFlashingAnimation(stunRecoveryTime, 0.1f);

            collideWithObstacles = true;
        }

        /// <summary>
        /// The duration timer runs only while the game is not paused, but the flash timer always
        /// runs, so the sprites keep blinking during a pause. flashTimer starts at 0, so the first
        /// frame hides the sprites at alpha 0, and they then toggle every flashTime seconds. The
        /// cached colors are restored at the end.
        /// </summary>
        protected IEnumerator PausableFlashingAnimation(float duration, float flashTime)
        {
            float timer = duration;

            float flashTimer = 0f;
            bool flashState = false;
            Color[] cachedColors = new Color[playerSpriteRenderers.Length];
            for (int i = 0; i < playerSpriteRenderers.Length; ++i)
            {
                cachedColors[i] = playerSpriteRenderers[i].color;
            }

            while (true)
            {
                if (!SkiGameController.instance.isPaused)
                    timer -= Time.deltaTime;

                flashTimer -= Time.deltaTime;
                if (flashTimer < 0f)
                {
                    flashState = !flashState;

                    for (int i = 0; i < playerSpriteRenderers.Length; ++i)
                    {
                        playerSpriteRenderers[i].color = HelperAlpha.SetAlphaValue(cachedColors[i], flashState ? 0 : 1);
                    }

                    flashTimer = flashTime;
                }

                if (timer <= 0f)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            // Reset back to the original color.
            for (int i = 0; i < playerSpriteRenderers.Length; ++i)
            {
                playerSpriteRenderers[i].color = cachedColors[i];
            }
        }

        /// <summary>
        /// The player is destroyed or killed in some way. Enter snowball mode.
        /// </summary>
        public override void SnowballMode()
        {
            StartCoroutine(PerformBailoutSequence());
        }

        /// <summary>
        /// Turns off all control and collisions, plays the game-over animation and effects, tells
        /// the controller to enter game over, swaps the pilot objects for the bailout animation,
        /// waits snowballModeWait, then slides the helicopter off screen before EndGame.
        /// </summary>
        protected IEnumerator PerformBailoutSequence()
        {
            movementEnabled = false;
            jumpingEnabled = false;
            collideWithObstacles = false;
            collideWithItems = false;
            hitCollider.enabled = false;

            animator.SetTrigger("TriggerGameOver");

            if (snowEffects)
            {
                snowEffects.SnowExplosionBurst();
            }

            SkiGameController.instance.sfxManager.PlayHitSound();

            // Show result popup.
            SkiGameController.instance.EnterGameOverState();

            // Disable pilot objects.
            for (int i = 0; i < pilotObjects.Length; ++i)
            {
                GameObject pilotObject = pilotObjects[i];
                pilotObject.SetActive(false);
            }

            // Activate bailout sequence.
            bailoutAnimation.TriggerBailout();

            // Wait for a bit.
            yield return PausableWaitForSeconds.Wait(snowballModeWait);

            float t = 0f;
            // Points against the level scroll direction. MoveByPhysics adds the offset to both end
            // positions, and Update keeps calling it, so the transform slides even with movement
            // disabled; Slerp from zero eases the offset in over rollOffScreenTime.
            Vector3 offsetPosition = (-SkiGameController.instance.LevelScrollDirection * offsetDistance);
            while (t < rollOffScreenTime && !SkiGameController.instance.isPaused)
            {
                t += Time.deltaTime;
                appliedMovementPositionOffset = Vector3.Slerp(Vector3.zero, offsetPosition, t / rollOffScreenTime);
                yield return new WaitForEndOfFrame();
            }

            SkiGameController.instance.EndGame();
        }

        #region SantaHat
        /// <summary>
        /// A pickup while the hat is worn only adds invincibilityExtraTime to the accumulator,
        /// which the running ActivateSantaHat drains; otherwise any earlier hat coroutine is
        /// stopped and a new one is started.
        /// </summary>
        public override void BecomeInvincible()
        {
            // Extend santa hat invincibility.
            if (IsWearingSantaHat)
            {
                invincibilityTimeAccumulator += invincibilityExtraTime;
            }
            else
            {
                // Cache and run the coroutine which handles the invincibility.
                if (invincibilityCoroutine != null) StopCoroutine(invincibilityCoroutine);
                invincibilityCoroutine = StartCoroutine(ActivateSantaHat());
            }
        }

        protected override IEnumerator ActivateSantaHat()
        {
            isInvincible = true;
            isInvincibleMercy = false;
            // The larger item collider is used while invincible and is swapped back near the end.
            itemCollider.enabled = false;
            itemColliderBig.enabled = true;

            // Animate the santa hat cutscene.
            animator.SetTrigger("TriggerSantaHat");
            animator.SetBool("SantaHatStateActive", true);

            if (snowEffects)
            {
                snowEffects.SnowExplosionBurst();
            }

            if (snowEffects)
            {
                snowEffects.SetToSantaModeSprayParticles();
            }

            // Do a color flash animation while being invincible.
            ColorFlashAnimation(1f, Color.white);

            SkiGameController.instance.sfxManager.PlaySantaHatSound();

            // With a background mover, input is turned off and the helicopter is pulled to
            // movementT 0.5 over 1 / animationSpeed unpaused seconds; Max keeps a negative speed
            // from giving a negative duration.
            if (superBGMover)
            {
                movementEnabled = false;
                velocity = superMaxVelocity.x;
                superBGMover.EnableSuperMode();
                float moveAnimationSpeed = Mathf.Max(1 / superBGMover.animationSpeed, 0);
                yield return PausableMoveToPositionAnimation(moveAnimationSpeed, 0.5f, 0.5f);

                movementEnabled = true;
                velocity = maxVelocity.x;

                if (superBGItemLauncher)
                {
                    superBGItemLauncher.TurnOn();
                }
            }

            // Wait period.
            yield return PausableWaitForSeconds.Wait(invincibilityTime);

            // Detect extensions.
            while (invincibilityTimeAccumulator > 0)
            {
                // Each pass takes the accumulator and clears it before waiting, so pickups during
                // the wait are caught by the next pass. For example, two pickups worth 3 during
                // the first wait give one more 6-second wait, and then the loop ends.
                float time = invincibilityTimeAccumulator;
                invincibilityTimeAccumulator = 0;
                yield return PausableWaitForSeconds.Wait(time);
            }

            // In the mercy phase the player stays invincible while super mode winds down and
            // through invincibilityMercyTime; both flags clear together at the end.
            isInvincibleMercy = true;

            if (superBGItemLauncher)
            {
                superBGItemLauncher.TurnOff();
            }

            if (superBGMover)
            {
                superBGMover.DisableSuperMode();
                // Waits out the background's exit for the same 1 / animationSpeed seconds used on
                // entry.
                float moveAnimationSpeed = Mathf.Max(1 / superBGMover.animationSpeed, 0);
                yield return PausableWaitForSeconds.Wait(moveAnimationSpeed);
            }

            // Disable Santa hat mode.
            animator.SetBool("SantaHatStateActive", false);

            itemCollider.enabled = true;
            itemColliderBig.enabled = false;

            // Do a color flash animation while going back to normal.
            ColorFlashAnimation(invincibilityMercyTime, Color.white);

            if (snowEffects)
            {
                snowEffects.JumpLandingBurst();
            }

            if (snowEffects)
            {
                snowEffects.SetToNormalSprayParticles();
            }

            yield return PausableWaitForSeconds.Wait(invincibilityMercyTime);
            isInvincibleMercy = false;
            isInvincible = false;
        }

        /// <summary>
        /// Moves movementT toward goalTPosition at speed units per second for maxDuration unpaused
        /// seconds, then snaps to the goal. From 0.1 at speed 0.5, reaching 0.5 takes 0.8 s, so
        /// with a maxDuration of 0.5 it stops at 0.35 and then jumps to 0.5.
        /// </summary>
        protected IEnumerator PausableMoveToPositionAnimation(float maxDuration, float goalTPosition, float speed)
        {
            float timer = maxDuration;

            while (true)
            {
                if (!SkiGameController.instance.isPaused)
                    timer -= Time.deltaTime;

                if (!SkiGameController.instance.isPaused)
                    movementT = Mathf.MoveTowards(movementT, goalTPosition, speed * Time.deltaTime);

                if (timer <= 0f)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            movementT = goalTPosition;
        }
        #endregion SantaHat
    }
}
