using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SkiGame
{
    // Boat: vertical movement (arrow keys, or touch on handheld devices) walks the boat along a
    // depth ramp between leftMovementPosition and rightMovementPosition. The position follows a
    // damped velocity, so it glides instead of snapping to the raw input.
    public class BoatPlayer : Player
    {
        [Header("Movement Fields - Boat")]
        public float verticalSpeed = 1f;
        public float superVerticalSpeed = 1.5f;

        [Header("Movement Smoothing")]
        public float acceleration = 12f;
        public float deceleration = 4f;

        [Header("Obstacle Bounce")]
        public float bounceSpeed = 1.2f;
        public float bounceDeceleration = 3f;

        [Range(0f, 1f)]
        public float startT;

        [Header("Play Area")]
        public PlayAreaDepthProfile depthProfile;

        private float currentVelocity;
        private SpriteRenderer[] sortingRenderers;
        private int appliedSortingOrder = int.MinValue;
        private bool bouncing;

        [Header("Powerup Mode")]
        [Range(0f, 1f)]
        public float superModeMovementT = 0.5f;

        public float superModeMoveSpeed = 0.5f;

        public SuperHelicopterBGMove superBGMover;
        public HelicopterBonusModeItemLauncher superBGItemLauncher;


        protected override void Awake()
        {
            base.Awake();
            // Cached once, including inactive children, so renderers enabled later still get the
            // depth sorting order.
            OnPlayerReset += ResetState;
            sortingRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            // Runs once at Awake, so a depth profile assigned later does not re-pin the lane ends
            // until this runs again.
            ApplyYRange();
        }

        /// <summary>
        /// The depth profile owns the scroll Y range. Pin the movement keys to it so neither
        /// the scene file nor the Inspector can drift apart.
        /// </summary>
        private void ApplyYRange()
        {
            if (depthProfile == null)
            {
                return;
            }

            // Left end sits at the profile's smaller Y and right end at the larger one, so
            // movementT 0 is the bottom of the ramp and 1 the top, whatever order minY and maxY
            // are typed in.
            leftMovementPosition = new Vector3(leftMovementPosition.x, depthProfile.Min, leftMovementPosition.z);
            rightMovementPosition = new Vector3(rightMovementPosition.x, depthProfile.Max, rightMovementPosition.z);
        }

        private void ResetState()
        {
            // Start play from the configured spot.
            movementT = Mathf.Clamp01(startT);
            // Clearing the velocity keeps a glide from the previous run from carrying into the new
            // one.
            currentVelocity = 0f;
            ApplyMovement();

            animator.SetBool("SantaHatStateActive", false);

            if (superBGItemLauncher)
                superBGItemLauncher.TurnOff();

            if (superBGMover)
                superBGMover.DisableSuperMode();
        }

        public override void Update()
        {
            // Animator speed is set before the paused return so the boat's animation freezes with
            // the game and resumes on unpause.
            animator.speed = paused ? 0f : 1f;

            SetZToZDepth();

            if (paused)
                return;

            // Tutorial window movements
            if (SkiGameController.instance.tutorialModeEnabled)
            {
                // Tutorial mode leaves movementT and velocity as they are, so any glide in
                // progress stops dead here and resumes when the tutorial ends.
                return;
            }

            movementDetected = false;

            float verticalInput = GetVerticalInput();

            if (verticalInput != 0)
            {
                movementDetected = true;
            }

            // Wearing the Santa hat switches to the faster vertical speed for the whole invincible
            // period.
            float baseVerticalSpeed = IsWearingSantaHat ? superVerticalSpeed : verticalSpeed;

            float targetVelocity = movementEnabled && verticalInput != 0f
                ? verticalInput * baseVerticalSpeed
                : 0f;

            // Ease out with the deceleration rate when there is no input, speed up with the
            // acceleration rate otherwise.
            float accel = Mathf.Approximately(targetVelocity, 0f) ? deceleration : acceleration;

            if (bouncing)
            {
                // During a bounce the bounce deceleration overrides both rates, so player input
                // cannot cut the bounce short faster than that rate allows.
                accel = bounceDeceleration;
            }

            // Velocity is measured in t-units per second: the position glides toward the target
            // speed and eases to a stop instead of snapping.
            currentVelocity = Mathf.MoveTowards(currentVelocity, targetVelocity,
                accel * Time.deltaTime);

            if (bouncing && Mathf.Approximately(currentVelocity, 0f))
            {
                bouncing = false;
            }

            // Example: velocity 1 t-unit per second at 60 fps moves movementT by about 0.0167 a
            // frame, so a full sweep of the lane takes about one second.
            movementT = Mathf.Clamp01(movementT + currentVelocity * Time.deltaTime);

            // Stop the glide against the end of the range instead of queueing up a backlog
            // while pinned there.
            if (movementT <= 0f || movementT >= 1f)
            {
                currentVelocity = 0f;
                bouncing = false;
            }

            ApplyMovement();
            if (movementDetected)
            {
                InvokePlayerMovementDetectedEvent();
            }
            // Depth is reapplied after the new position so Z matches this frame's movementT, not
            // last frame's.
            SetZToZDepth();
        }

        /// <summary>
        /// Up is +1, down is -1. Touch: the left half of the screen is up, the right half is
        /// down, so one thumb drives the whole boat. Everything off touch uses the up and
        /// down arrow keys.
        /// </summary>
        private float GetVerticalInput()
        {
            // Use inputs based on platform
            if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
            {
                // Take one of the touches that are either active or just starting. Going up or
                // down again on a later frame re-reads the touch, so reversing is immediate.
                foreach (Touch touch in Input.touches)
                {
                    // Touches over UI are skipped so pressing on-screen buttons does not also
                    // steer the boat.
                    if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        continue;
                    }

                    if (touch.phase == TouchPhase.Began
                        || touch.phase == TouchPhase.Moved
                        || touch.phase == TouchPhase.Stationary)
                    {
                        // A touch exactly on the centre line counts as down.
                        return touch.position.x < (Screen.width * 0.5f) ? 1f : -1f;
                    }
                }

                return 0f;
            }

            bool up = Input.GetKey(KeyCode.UpArrow);
            bool down = Input.GetKey(KeyCode.DownArrow);

            // Holding both arrows cancels out to no input.
            if (up && !down)
            {
                return 1f;
            }
            
            if (down && !up)
            {
                return -1f;
            }
            
            return 0f;
        }

        /// <summary>
        /// Places the boat from movementT: walks the lane from the left movement position to
        /// the right one, then scales and reorders to the depth profile.
        /// </summary>
        private void ApplyMovement()
        {
            // appliedMovementPositionOffset carries the game over roll-off animation, which
            // should push the boat off screen on top of the lane path instead of replacing it.
            transform.position = Vector3.Lerp(
                leftMovementPosition + appliedMovementPositionOffset,
                rightMovementPosition + appliedMovementPositionOffset,
                movementT);

            ApplyDepthScale();
        }

        private void ApplyDepthScale()
        {
            if (depthProfile == null)
            {
                return;
            }

            // Example: nearScale 1, farScale 0.6 and movementT 0.5 give a scale of 0.8.
            float scale = depthProfile.ScaleAt(movementT);
            transform.localScale = new Vector3(scale, scale, 1f);

            ApplySortingOrder();
        }

        /// <summary>
        /// Only writes sortingOrder when the value changes.
        /// </summary>
        private void ApplySortingOrder()
        {
            int sortingOrder = depthProfile.SortingOrderAt(movementT);

            // appliedSortingOrder starts at int.MinValue so the first call always writes.
            if (sortingOrder == appliedSortingOrder)
            {
                return;
            }

            appliedSortingOrder = sortingOrder;
            depthProfile.ApplySortingOrder(sortingRenderers, movementT);
        }

        public override void HitObstacle(Obstacle obstacle)
        {
            // The bounce is set before the base hit handling so the base class sees the boat
            // already moving away.
            ApplyObstacleBounce(obstacle);
            base.HitObstacle(obstacle);
        }

        /// <summary>
        /// Bounce on the Y axis without touching the depth scale.
        /// </summary>
        private void ApplyObstacleBounce(Obstacle obstacle)
        {
            if (bounceSpeed <= 0f)
            {
                return;
            }

            float direction;

            // Moving boats reverse their current direction; the small threshold treats near-zero
            // drift as standing still.
            if (Mathf.Abs(currentVelocity) > 0.0001f)
            {
                direction = -Mathf.Sign(currentVelocity);
            }
            else if (obstacle)
            {
                // A standing boat is pushed away from the obstacle's centre along Y.
                direction = Mathf.Sign(transform.position.y - obstacle.transform.position.y);
            }
            else
            {
                direction = 0f;
            }

            if (Mathf.Approximately(direction, 0f))
            {
                // With no usable direction the boat bounces toward the middle of the lane.
                direction = movementT > 0.5f ? -1f : 1f;
            }

            // Don't bounce off the end of the lane.
            if (movementT <= 0f)
            {
                direction = 1f;
            }
            else if (movementT >= 1f)
            {
                direction = -1f;
            }

            // bounceSpeed is in t-units per second, the same as currentVelocity.
            currentVelocity = direction * bounceSpeed;
            bouncing = true;
        }

        public override void SnowballMode()
        {
            StartCoroutine(PerformBoatGameOverSequence()); //Play death animation
        }

        protected IEnumerator PerformBoatGameOverSequence()
        {
            movementEnabled = false;            //Disables movement
            jumpingEnabled = false;             //Disables jumping
            collideWithObstacles = false;       //Disables collision with obstacles
            collideWithItems = false;           //Disables collision with items

            // The hit collider goes off before the game over state so no further hits register
            // during the roll-off.
            hitCollider.enabled = false;

            //Play animation through the animator controller
            animator.SetTrigger("TriggerGameOver");

            if (snowEffects)
            {
                snowEffects.SnowExplosionBurst();
            }


            SkiGameController.instance.sfxManager.PlayHitSound();

            SkiGameController.instance.EnterGameOverState();

            yield return PausableWaitForSeconds.Wait(snowballModeWait);

            //Roll Y axis movement off screen
            float t = 0f;

            // The offset points against the level scroll direction, so the boat rolls off the way
            // the scenery leaves.
            Vector3 offsetPosition = -SkiGameController.instance.LevelScrollDirection * offsetDistance;

            // The loop ends early if the game pauses, and EndGame still runs with the roll-off
            // only part done.
            while (t < rollOffScreenTime && !SkiGameController.instance.isPaused)
            {
                t += Time.deltaTime;

                // Slerp between zero and the offset bends the path instead of following a straight
                // line.
                appliedMovementPositionOffset = Vector3.Slerp(Vector3.zero, offsetPosition, t / rollOffScreenTime);

                yield return new WaitForEndOfFrame();
            }

            SkiGameController.instance.EndGame();
        }

        public override void BecomeInvincible()
        {
            //Extend the invincibility time if already wearing the hat
            if (IsWearingSantaHat)
            {
                // A repeat pickup while already wearing the hat only adds time; the running
                // coroutine consumes it in its extension loop.
                invincibilityTimeAccumulator += invincibilityExtraTime;
                return;
            }

            //Handle coroutine
            if (invincibilityCoroutine != null)
            {
                // Stops a coroutine still in its mercy phase so two runs never toggle
                // invincibility against each other.
                StopCoroutine(invincibilityCoroutine);
            }

            invincibilityCoroutine = StartCoroutine(ActivateSantaHat());
        }

        protected override IEnumerator ActivateSantaHat()
        {
            //Activate invincibility
            isInvincible = true;
            isInvincibleMercy = false;

            //Turn off normal item collider and use the big one
            itemCollider.enabled = false;
            itemColliderBig.enabled = true;

            //Play animation through the animator controller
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

            ColorFlashAnimation(1f, Color.white);

            SkiGameController.instance.sfxManager.PlaySantaHatSound();

            //Play "hat on your head" sound function
            SkiGameController.instance.sfxManager.PlayPlayerSantaHatSound();

            //Super bonus mode
            if (superBGMover)
            {
                // Player steering is off while the boat is moved into the super mode position.
                movementEnabled = false;

                superBGMover.EnableSuperMode();

                //Wait until it has moved into position
                float maxDuration = Mathf.Max(1f / superBGMover.animationSpeed, 0f);

                yield return PausableMoveToPositionAnimation(maxDuration, superModeMovementT, superModeMoveSpeed);

                movementEnabled = true;

                if (superBGItemLauncher)
                    superBGItemLauncher.TurnOn();
            }

            yield return PausableWaitForSeconds.Wait(invincibilityTime);


            //Extensions
            while (invincibilityTimeAccumulator > 0f)
            {
                IEnumerator w = PausableWaitForSeconds.Wait(invincibilityTimeAccumulator);
                // Cleared before waiting so pickups during this wait add to a fresh total and
                // trigger another pass.
                invincibilityTimeAccumulator = 0f;
                yield return w;
            }

            // Mercy flag marks the closing grace period in which the boat still cannot be hurt but
            // is flashing.
            isInvincibleMercy = true;            

            if (superBGItemLauncher)
                superBGItemLauncher.TurnOff();

            if (superBGMover)
            {
                superBGMover.DisableSuperMode();

                //Wait until it has moved out
                float maxDuration = Mathf.Max(1f / superBGMover.animationSpeed, 0f);

                yield return PausableWaitForSeconds.Wait(maxDuration);
            }

            animator.SetBool("SantaHatStateActive", false);

            itemCollider.enabled = true;
            itemColliderBig.enabled = false;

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
        /// Moves movementT toward the goal for maxDuration seconds of unpaused time, then snaps it
        /// to the goal in case the speed was too slow to reach it.
        /// </summary>
        protected IEnumerator PausableMoveToPositionAnimation(float maxDuration, float goalTPosition, float speed)
        {
            float timer = maxDuration;
            while (true)
            {
                if (!SkiGameController.instance.isPaused)
                {
                    timer -= Time.deltaTime;
                    movementT = Mathf.MoveTowards(movementT, goalTPosition, speed * Time.deltaTime);
                }

                if (timer <= 0)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            // The snap always runs, so the boat ends exactly on goalTPosition.
            movementT = goalTPosition;
        }
    }
}
