/*
 * Drives the skier's movement and states. Each Update reads arrow keys, or screen touches on
 * handheld devices, and turns them into a delta from -1 to 1. Move uses that delta to slide the
 * player along a 0..1 parameter between two endpoint positions. Jumps, obstacle hits, the
 * game-over snowball roll, invincibility and tint flashes each run as a coroutine. These
 * coroutines switch shared flags (movementEnabled, jumpingEnabled, isJumping, the collide flags)
 * and enable or disable colliders, then restore them when they finish. Reset raises OnPlayerReset,
 * which Awake wires to ResetPlayerState. Start gives every sprite renderer its own material copy
 * so tint changes stay on the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using Random = UnityEngine.Random;


#pragma warning disable 0649
namespace SkiGame
{
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// Input fields
        /// </summary>    
        [Header("Movement Fields")]

        public bool movementEnabled = true;
        /// <summary>
        /// Interpolation parameter between leftMovementPosition (0) and rightMovementPosition (1).
        /// The value 0.5 centres the player, and Move clamps it to 0..1.
        /// </summary>
        public float movementT = 0.5f;

        public SpriteRenderer playerSprite;
        public Collider2D hitCollider;

        public BoxCollider2D itemCollider;
        public BoxCollider2D itemColliderBig;

        public Animator animator;

        /// <summary>
        /// Z written back onto the position by SetZToZDepth. This is needed because the lerp in
        /// Move takes its z from the endpoint positions.
        /// </summary>
        [HideInInspector] public float zRenderDepth;

        [Header("Jump")]
        public bool jumpingEnabled = true;

        /// <summary>
        /// While true, Update still sets the animator speed and the depth, but skips all input
        /// handling.
        /// </summary>
        protected bool paused; // skigamecontroller emits event and player class listens to event to pause.

        // movement locations
        public Vector3 leftMovementPosition;
        public Vector3 rightMovementPosition;

        /// <summary>
        /// Change of movementT per second at full input, before the difficulty adjustment is added.
        /// For example, a value of 2 at 60 fps adds about 0.033 per frame, so the player crosses
        /// the whole span in half a second.
        /// </summary>
        public float moveSpeed;
        /// <summary>
        /// Units per second that fakeSpeedForAnimation may move toward the current delta. This
        /// smooths the animator's MovementDirection so the sprite does not snap between poses.
        /// </summary>
        public float fakeSpeedChangeRate;
        protected float fakeSpeedForAnimation;

        // health, damage taken, and stun

        [Header("Health")]
        public int health;
        public int maxHealth;
        [Header("Lose Animation")]
        public float offsetDistance;
        public float rollOffScreenTime;
        public float snowballModeWait;
        /// <summary>
        /// Added to both endpoints in Move. The snowball sequence grows this offset to roll the
        /// player away, and ResetPlayerState zeroes it.
        /// </summary>
        protected Vector3 appliedMovementPositionOffset;

        // jumping  
        protected bool isJumping;
        /// <summary>
        /// Set from landing until the jump coroutine ends. While it is set, Move stops forcing
        /// lastMoveDirection, so the locked player stands still instead of drifting.
        /// </summary>
        protected bool isInJumpRecovery;
        public float jumpTime;
        public float jumpStartTime;
        public float jumpHoldTime;
        public float jumpExitTime;
        public float jumpRecoveryTime;
        /// <summary>
        /// Set only from the arrow keys to -1, 0 or 1, and frozen while jumping. This makes the
        /// airborne drift keep the direction that was held at takeoff.
        /// </summary>
        public float lastMoveDirection;
        [Header("Jump Penalty")]
        public bool enableJumpPenalty = true;
        public float jumpPenaltyIncrease;
        public float jumpPenaltyDecay;
        public float jumpPenaltyThreshold;
        public float jumpPenaltyMax;
        /// <summary>
        /// Grows by jumpPenaltyIncrease on each jump and decays by jumpPenaltyDecay per second
        /// while grounded, clamped to 0..jumpPenaltyMax. Any amount above jumpPenaltyThreshold
        /// becomes extra lockout seconds after landing. Example: with an increase of 1, a threshold
        /// of 2 and three rapid jumps, the value reaches 3, which adds a 1 second lock.
        /// </summary>
        protected float jumpPenaltyAccumulator;
        [Header("Invincibility")]
        public bool isInvincible;
        public float invincibilityTime;       
        public float invincibilityMercyTime;
        public float invincibilityExtraTime;
        public float invincibilityMoveSpeed;
        /// <summary>
        /// Extra seconds queued by collecting another hat while the main invincible phase is
        /// running. ActivateSantaHat drains this value after the base time has passed.
        /// </summary>
        public float invincibilityTimeAccumulator;
        /// <summary>
        /// True only in the main invincible phase, not in the mercy phase. While true, jumping is
        /// blocked and Move uses invincibilityMoveSpeed.
        /// </summary>
        public bool IsWearingSantaHat => isInvincible && !isInvincibleMercy;
        protected Coroutine invincibilityCoroutine;
        protected bool isInvincibleMercy;

        [Header("Impact")]
        public Color stunColor;
        public float stunTime;
        public float stunRecoveryTime;

        [Header("Collision Detection")]
        public bool collideWithObstacles = true;
        public bool collideWithItems = true;

        [Header("Player Sprite")]
        public SpriteRenderer playerSpriteRenderer;
        /// <summary>
        /// Extra renderers that receive their own material copy and the same tint and vertex colour
        /// as the main renderer.
        /// </summary>
        public SpriteRenderer[] playerSpriteRenderers;

        [Header("Effects")]
        public PlayerSnowEffects snowEffects;

        [Header("Debug")]
        public bool enableDebugMode;
        public GameObject itemCollectionHitboxVisual;

        // Visual / Animation
        protected bool movementDetected;
        protected Coroutine colorFlashCoroutine;

        /// <summary>
        /// Static, so listeners such as the reindeer can subscribe without a reference to the
        /// player. Update raises it once in any frame where a move or jump input was seen.
        /// </summary>
        public static event Action OnPlayerMovementDetected;
        public event Action OnPlayerReset;

        protected virtual void Awake()
        {
            // ResetPlayerState is reached through this event, so Reset also runs any other
            // handlers added to OnPlayerReset.
            OnPlayerReset += ResetPlayerState;
        }

        protected void Start()
        {
            // We need to deep copy the playerSpriteRenderer material used between the snow shader and the others
            //  so that a blinking player (invincible, or high density (e.g. collected stacks of hearts))
            //  doesn't also make drops or effects blink.
            playerSpriteRenderer.material = new Material(playerSpriteRenderer.material);
            // Each extra renderer is copied from the main renderer's material, which is already a
            // fresh copy, so none of them shares a material with the effects.
            foreach (SpriteRenderer spriteRenderer in playerSpriteRenderers)
            {
                spriteRenderer.material = new Material(playerSpriteRenderer.material);
            }
            // Starts with a fully transparent tint so that no flash overlay shows.
            SetPlayerSpritesTintColor(new Color(1, 1, 1, 0));

            // Static events would keep this object referenced, so OnDestroy removes these same
            // handlers.
            SkiGameController.OnPaused += Pause;
            SkiGameController.OnUnpaused += Unpause;
        }

        protected virtual void OnDestroy()
        {
            SkiGameController.OnPaused -= Pause;
            SkiGameController.OnUnpaused -= Unpause;
        }

        public void Reset() => OnPlayerReset?.Invoke();

        protected void ResetPlayerState()
        {
            // This stops jumps, impacts, invincibility and flashes partway through, so their
            // end-of-coroutine restores never run. Every flag and collider they would have
            // restored has to be set again below.
            StopAllCoroutines();


            movementT = 0.5f;
            movementEnabled = true;
            jumpingEnabled = true;
            isJumping = isInJumpRecovery = false;
            isInvincible = isInvincibleMercy = false;

            ResetHealth();

            if (snowEffects)
            {
                snowEffects.ResumeGroundEffects();
            }

            appliedMovementPositionOffset = Vector3.zero;
            animator.SetTrigger("Reset");
            playerSprite.color = Color.white;
            itemCollider.enabled = hitCollider.enabled = true;
            collideWithItems = collideWithObstacles = true;
            itemColliderBig.enabled = false;
            SetPlayerSpritesRendererColor(Color.white);
            SetPlayerSpritesTintColor(new Color(0, 0, 0, 0));
        }

        public void ResetHealth()
        {
            health = maxHealth;
        }        

        public void IncreaseHealth()
        {
            // The green flash plays only when health actually rises. At health 3 of max 3, there
            // is no flash and health stays at 3.
            if (health < maxHealth)
            {
                ColorFlashAnimation(0.5f, Color.green);
            }
            health = Mathf.Min(health + 1, maxHealth);
        }

        protected void Pause()
        {
            paused = true;
        }

        protected void Unpause()
        {
            paused = false;
        }

        public virtual void Update()
        {            
            // The animator and depth are updated before the pause check so the animator freezes
            // (speed 0) while paused.
            animator.SetFloat("MovementDirection", fakeSpeedForAnimation); 
            animator.speed = paused ? 0 : 1;  

            SetZToZDepth();

            if (paused)
                return;

            //Everything else below here won't run while the game is paused.

            if (SkiGameController.instance.tutorialModeEnabled)
                return;

            // Cleared every frame. MoveLeft, MoveRight and Jump set it again if input arrives.
            movementDetected = false;

            // update last move direction
            if (!isJumping)
            {
                var moveLeftPressed = Input.GetKey(KeyCode.LeftArrow);
                var moveRightPressed = Input.GetKey(KeyCode.RightArrow);

                if (moveLeftPressed && !moveRightPressed)
                {
                    lastMoveDirection = -1;
                }
                else if (!moveLeftPressed && moveRightPressed)
                {
                    lastMoveDirection = 1;
                }
                else
                {
                    lastMoveDirection = 0;
                }
            }

            // The penalty decays only while grounded, then is kept within 0..jumpPenaltyMax.
            if (!isJumping)
                jumpPenaltyAccumulator -= jumpPenaltyDecay * Time.deltaTime;
            jumpPenaltyAccumulator = Mathf.Clamp(jumpPenaltyAccumulator, 0, jumpPenaltyMax);

            if (SystemInfo.deviceType == DeviceType.Handheld)
            {
                var isVirtualButtonPressed = false;
                foreach (var touch in Input.touches)
                {
                    // A touch over any UI element suppresses all touch steering and jumping for
                    // the frame, so pressing an on-screen button does not also move the player.
                    isVirtualButtonPressed |= EventSystem.current.IsPointerOverGameObject(touch.fingerId);
                }


                bool touchMoveLeft = false, touchMoveRight = false, touchJump = false;

                // check for movement touches
                if (!isVirtualButtonPressed)
                {
                    foreach (var touch in Input.touches)
                    {
                        // only continue marking direction if its still moving. (hold down true)
                        if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                        {
                            // For a 1000 px wide screen, held touches below x 250 steer left and
                            // held touches above x 750 steer right. A touch that begins strictly
                            // between those values jumps instead.
                            if (touch.position.x < Screen.width * 0.25f)
                            {
                                touchMoveLeft = true;
                                continue;
                            }
                            else if (touch.position.x > Screen.width * 0.75f)
                            {
                                touchMoveRight = true;
                                continue;
                            }
                        }

                        // initial touch 
                        if (touch.phase == TouchPhase.Began && touch.position.x > Screen.width * 0.25f && touch.position.x < Screen.width * 0.75f)
                            touchJump = true;
                    }
                }


                // Jump runs first. StartCoroutine executes PerformJump up to its first wait, so
                // movementEnabled is already false when Move is called in the same frame, and the
                // drift starts at once. Left takes priority when both sides are touched.
                if (touchJump) Jump();
                if (touchMoveLeft) MoveLeft();
                else if (touchMoveRight) MoveRight();
                else Move(0);
            }
            else
            {
                // GetKeyDown means that holding Up does not repeat the jump.
                if (Input.GetKeyDown(KeyCode.UpArrow)) Jump();
                if (Input.GetKey(KeyCode.LeftArrow)) MoveLeft();
                else if (Input.GetKey(KeyCode.RightArrow)) MoveRight();
                else Move(0);
            }

            if (movementDetected)
            {
                InvokePlayerMovementDetectedEvent();
            }

            // Move rewrote the position with the lerp's z, so the render depth is applied again.
            SetZToZDepth();
        }

        public void InvokePlayerMovementDetectedEvent() => OnPlayerMovementDetected?.Invoke();

        /// <summary>
        /// When movement is disabled the input is zeroed. During the airborne part of a jump,
        /// though, the frozen lastMoveDirection is used as the delta. Once landing recovery begins,
        /// the delta stays 0 until the jump coroutine ends.
        /// </summary>
        public void Move(float normalizedDelta)
        {
            if (!movementEnabled)
            {
                normalizedDelta = 0;
            }
            if (!movementEnabled && isJumping && !isInJumpRecovery)
            {
                normalizedDelta = lastMoveDirection;
            }

            normalizedDelta = Mathf.Clamp(normalizedDelta, -1, 1);

            // The hat replaces the whole speed. Otherwise the base speed is adjusted by the
            // difficulty manager.
            var moveSpeed = IsWearingSantaHat ? invincibilityMoveSpeed : this.moveSpeed + SkiGameController.instance.difficultyManager.GetMoveSpeedAdjustment();
            movementT += normalizedDelta * moveSpeed * Time.deltaTime;
            movementT = Mathf.Clamp01(movementT);
            // The offset is added to both ends, so the whole track moves with it while movementT
            // still selects the point along it.
            transform.position = Vector3.Lerp(leftMovementPosition + appliedMovementPositionOffset, rightMovementPosition + appliedMovementPositionOffset, movementT);

            fakeSpeedForAnimation = Mathf.MoveTowards(fakeSpeedForAnimation, normalizedDelta, fakeSpeedChangeRate * Time.deltaTime);

        }

        public void MoveLeft()
        {
            movementDetected = true;
            Move(-1);
        }

        public void MoveRight()
        {
            movementDetected = true;
            Move(1);
        }
        protected void SetZToZDepth()
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, zRenderDepth);
        }

        public void Jump()
        {
            movementDetected = true;

            // movementDetected is set even when the jump is refused, so a blocked jump still
            // counts as player activity.
            if (jumpingEnabled && !isJumping && !IsWearingSantaHat)
            {
                StartCoroutine(PerformJump());
            }
        }

        /// <summary>
        /// The jump runs in phases: takeoff, hold (lengthened by difficulty), exit, landing with
        /// colliders back on, a fixed recovery lock, and an optional penalty lock. Only after all
        /// of these does movement return.
        /// </summary>
        protected IEnumerator PerformJump()
        {
            movementEnabled = false;
            isJumping = true;

            // The half-transparent sprite marks the phase in which obstacles and items are
            // ignored.
            playerSprite.color = HelperAlpha.SetAlphaValue(playerSprite.color, 0.4f);
            animator.SetTrigger("TriggerJump");
            animator.SetBool("IsJumping", true);
            if (snowEffects)
            {
                snowEffects.StopGroundEffects();
            }

            hitCollider.enabled = false;
            collideWithObstacles = false;
            collideWithItems = false;
            // The penalty is added at takeoff and capped, so repeated jumps are limited by
            // jumpPenaltyMax.
            jumpPenaltyAccumulator += jumpPenaltyIncrease;
            jumpPenaltyAccumulator = Mathf.Min(jumpPenaltyAccumulator, jumpPenaltyMax);

            SkiGameController.instance.difficultyManager.DifficultyIncreaseOnJump();

            yield return PausableWaitForSeconds.Wait(jumpStartTime);

            yield return PausableWaitForSeconds.Wait(jumpHoldTime + SkiGameController.instance.difficultyManager.GetJumpDurationIncrease()); // no control during this time

            animator.SetBool("IsJumping", false);

            yield return PausableWaitForSeconds.Wait(jumpExitTime);

            // regain control
            isInJumpRecovery = true;
            hitCollider.enabled = true;
            collideWithObstacles = true;
            collideWithItems = true;
            playerSprite.color = HelperAlpha.SetAlphaValue(playerSprite.color, 1f);
            if (snowEffects)
            {
                snowEffects.ResumeGroundEffects();
            }

            if (snowEffects)
            {
                snowEffects.JumpLandingBurst();
            }

            yield return PausableWaitForSeconds.Wait(jumpRecoveryTime); // you missed chance to line up with obstacles when you land. control locked.
            // Example: with an accumulator of 3.5 and a threshold of 2, control stays locked for
            // 1.5 extra seconds.
            if (enableJumpPenalty && jumpPenaltyAccumulator > jumpPenaltyThreshold)
            {
                var penaltyWaitDuration = Mathf.Max(jumpPenaltyAccumulator - jumpPenaltyThreshold, 0);
                yield return PausableWaitForSeconds.Wait(penaltyWaitDuration);
            }

            // These flags return only here. If the coroutine is stopped early, ResetPlayerState
            // restores them instead.
            movementEnabled = true;
            isJumping = false;
            isInJumpRecovery = false;
        }

        public virtual void HitObstacle(Obstacle obstacle)
        {
            StartCoroutine(PerformImpactSequence(obstacle));
        }

        /// <summary>
        /// The player is stunned for stunTime with no control, then regains control while obstacles
        /// are still ignored for stunRecoveryTime. collideWithItems stays on throughout. The sprite
        /// colour held at the hit is saved and restored at the end.
        /// </summary>
        protected virtual IEnumerator PerformImpactSequence(Obstacle obstacle)
        {

            // disable movement while playing anim
            movementEnabled = false;
            jumpingEnabled = false;
            collideWithObstacles = false;
            hitCollider.enabled = false;

            Color currentColor = playerSprite.color;

            // This is an exact type match, so only a CloudObstacle itself, and not a subclass of
            // it, plays the lightning animation.
            var triggerName = obstacle.GetType() == typeof(CloudObstacle) ? "TriggerLightning" : "TriggerHit";
            animator.SetTrigger(triggerName);
            playerSprite.color = stunColor;
            SetPlayerSpritesRendererColor(HelperAlpha.SetAlphaValue(stunColor, 1));

            if (snowEffects)
            {
                snowEffects.SnowExplosionBurst();
            }

            SkiGameController.instance.sfxManager.PlayHitSound();

            yield return PausableWaitForSeconds.Wait(stunTime);

            movementEnabled = true;
            jumpingEnabled = true;

            hitCollider.enabled = true;
            // During recovery the original colour is shown with stunColor's alpha, which marks the
            // remaining obstacle immunity.
            playerSpriteRenderer.color = playerSprite.color = HelperAlpha.SetAlphaValue(currentColor, stunColor.a);
            SetPlayerSpritesRendererColor(HelperAlpha.SetAlphaValue(currentColor, stunColor.a));

            yield return PausableWaitForSeconds.Wait(stunRecoveryTime);

            collideWithObstacles = true;
            playerSpriteRenderer.color = playerSprite.color = currentColor;
            SetPlayerSpritesRendererColor(currentColor);
        }

        public virtual void SnowballMode()
        {
            StartCoroutine(PerformSnowballSequence());
        }

        /// <summary>
        /// Game over is entered immediately. After snowballModeWait, the offset is eased over
        /// rollOffScreenTime toward the side opposite the level scroll direction, and EndGame then
        /// follows. If the controller reports a pause, the roll loop exits early and EndGame is
        /// still called.
        /// </summary>
        protected IEnumerator PerformSnowballSequence()
        {

            // disable movement while playing anim
            movementEnabled = false;
            jumpingEnabled = false;
            collideWithObstacles = false;
            collideWithItems = false;
            hitCollider.enabled = false;

            animator.SetTrigger("TriggerSnowballState");

            if (snowEffects)
            {
                snowEffects.SnowExplosionBurst();
            }

            SkiGameController.instance.sfxManager.PlayHitSound();
            SkiGameController.instance.EnterGameOverState();

            yield return PausableWaitForSeconds.Wait(snowballModeWait);

            float t = 0;

            Vector3 offsetPosition = -SkiGameController.instance.LevelScrollDirection * offsetDistance;

            while (t < rollOffScreenTime && !SkiGameController.instance.isPaused)
            {
                t += Time.deltaTime;
                // t / rollOffScreenTime goes from 0 to 1. For example, at 0.5 s of a 1 s roll the
                // player is partway to offsetPosition.
                appliedMovementPositionOffset = Vector3.Slerp(Vector3.zero, offsetPosition, t / rollOffScreenTime);
                yield return new WaitForEndOfFrame();
            }

            SkiGameController.instance.EndGame();
        }


        public virtual void BecomeInvincible()
        {
            // A hat collected during the main phase only queues more time. In the mercy phase, or
            // when not invincible, the sequence restarts from the beginning.
            if (IsWearingSantaHat)
            {
                invincibilityTimeAccumulator += invincibilityExtraTime;
                return;
            }

            if (invincibilityCoroutine != null)
            {
                StopCoroutine(invincibilityCoroutine);
            }
            invincibilityCoroutine = StartCoroutine(ActivateSantaHat());
        }

        /// <summary>
        /// Swaps in the larger item collider for the main phase. It then waits invincibilityTime
        /// and drains any queued extensions, moves into a mercy phase with the normal collider and
        /// a fading flash, and finally clears both flags.
        /// </summary>
        protected virtual IEnumerator ActivateSantaHat()
        {
            isInvincible = true;
            isInvincibleMercy = false;
            itemCollider.enabled = false;
            itemColliderBig.enabled = true;

            animator.SetTrigger("TriggerSantaState");
            animator.SetBool("SantaStateActive", true);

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

            yield return PausableWaitForSeconds.Wait(invincibilityTime);
            // Each loop takes the queued time and zeroes it before waiting, so hats collected
            // during that wait queue another round. Example: a base of 5 s plus one extra hat
            // worth 3 s, collected at 4 s, ends the main phase at 8 s.
            while (invincibilityTimeAccumulator > 0)
            {
                var currentWait = invincibilityTimeAccumulator;
                invincibilityTimeAccumulator = 0;
                yield return PausableWaitForSeconds.Wait(currentWait);
            }

            isInvincibleMercy = true;
            animator.SetBool("SantaStateActive", false);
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
        /// Only one flash runs at a time. A new flash replaces the previous one.
        /// </summary>
        public void ColorFlashAnimation(float duration, Color color)
        {
            if (colorFlashCoroutine != null)
            {
                StopCoroutine(colorFlashCoroutine);
            }
            colorFlashCoroutine = StartCoroutine(PlayerSpriteColorFlashAnimation(duration, color));
        }

        /// <summary>
        /// The tint alpha falls linearly from 1 to 0 across duration, and the countdown holds while
        /// the controller is paused. Example: for a duration of 0.5, at 0.25 s lerpValue is 0.5, so
        /// the alpha is 0.5. The tint ends fully clear.
        /// </summary>
        public IEnumerator PlayerSpriteColorFlashAnimation(float duration, Color color)
        {
            float time = duration;
            while (true)
            {
                if (!SkiGameController.instance.isPaused)
                {
                    time -= Time.deltaTime;
                }

                var lerpValue = Mathf.InverseLerp(duration, 0, time);

                SetPlayerSpritesTintColor(new Color(color.r, color.g, color.b, 1 - lerpValue));

                if (time <= 0)
                    break;

                yield return new WaitForEndOfFrame();
            }

            SetPlayerSpritesTintColor(Color.clear);
        }

        /// <summary>
        /// Writes to the per-renderer material copies made in Start, so the tint does not spread to
        /// effects sharing the original material.
        /// </summary>
        protected virtual void SetPlayerSpritesTintColor(Color color)
        {
            if (playerSpriteRenderer)
            {
                playerSpriteRenderer.material.SetColor("_TintColor", color);
            }
            foreach (SpriteRenderer spriteRenderer in playerSpriteRenderers)
            {
                spriteRenderer.material.SetColor("_TintColor", color);
            }
        }

        /// <summary>
        /// Sets the renderers' vertex colour, which is separate from the material tint used for
        /// flashes.
        /// </summary>
        protected virtual void SetPlayerSpritesRendererColor(Color color)
        {
            if (playerSpriteRenderer)
            {
                playerSpriteRenderer.color = color;
            }
            foreach (SpriteRenderer spriteRenderer in playerSpriteRenderers)
            {
                spriteRenderer.color = color;
            }
        }
    }
}
