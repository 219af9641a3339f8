using System.Collections.Generic;
using UnityEngine;

namespace SkiGame
{
    // Staggered, never-overlapping idle animation for decoration sprites (penguins, fish).
    // While waiting the sprite holds frame zero of its state; while playing it watches the
    // state and rolls for the next wait once it has finished, so states of different lengths
    // never overlap or clip each other.
    public class StaggeredAnimation : MonoBehaviour
    {
        [Header("States")]
        public string idleStateName = "Idle";
        public string jumpStateName = "Jump";
        [Range(0f, 1f)]
        public float jumpChance = 0.25f;

        [Header("Timing")]
        public float minDelay = 2f;
        public float maxDelay = 6f;

        [Header("Exclusivity")]
        public bool enforceOneAtATime = true;
        public string group = "FISH";

        private Animator animator;
        private int idleHash;
        private int jumpHash;
        private bool waiting;
        private float waitRemaining;
        private int framesSincePlayStarted;

        // The animation currently playing in each group. Destroyed objects read as fake null,
        // so a destroyed owner never keeps its group slot.
        private static readonly Dictionary<string, StaggeredAnimation> currentOwner =
            new Dictionary<string, StaggeredAnimation>();

        private void Awake()
        {
            animator = GetComponent<Animator>();

            if (!animator)
            {
                animator = GetComponentInChildren<Animator>(true);
            }

            idleHash = Animator.StringToHash(idleStateName);
            jumpHash = Animator.StringToHash(jumpStateName);
        }

        private void OnEnable()
        {
            if (!animator)
            {
                return;
            }

            // The first wait is random from zero so sprites enabled together do not all start at
            // once.
            BeginWait(Random.Range(0f, maxDelay));
        }

        private void OnDisable()
        {
            ReleaseOwnership();

            if (animator)
            {
                animator.speed = 1f;
            }
        }

        private void Update()
        {
            if (!animator)
            {
                return;
            }
            
            // Ignore updates when in game is paused
            if (SkiGameController.instance && SkiGameController.instance.isPaused)
            {
                return;
            }


            if (waiting)
            {
                waitRemaining -= Time.deltaTime;

                if (waitRemaining > 0f)
                {
                    return;
                }

                // Only one animation per group moves at a time; the others retry shortly
                // for a free slot.
                if (enforceOneAtATime && !TryTakeOwnership())
                {
                    // Retries every quarter second instead of rolling a whole new delay.
                    waitRemaining = 0.25f;
                    return;
                }

                BeginPlay();
                return;
            }

            // Frame zero still reads as normalized time zero for a couple of updates after
            // Play; do not end on that stale reading.
            if (framesSincePlayStarted < 2)
            {
                framesSincePlayStarted++;
                return;
            }

            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

            // Any state other than idle or jump means something else drove the animator; this
            // object stops managing it until it is re-enabled.
            if (state.shortNameHash != idleHash && state.shortNameHash != jumpHash)
            {
                // Animator moved to another state; let it play normally and give up the slot.
                animator.speed = 1f;
                ReleaseOwnership();
                waiting = false;
                return;
            }

            if (state.normalizedTime >= 1f)
            {
                ReleaseOwnership();
                BeginWait(Random.Range(minDelay, maxDelay));
            }
        }

        private void BeginWait(float delay)
        {
            waiting = true;
            waitRemaining = delay;

            // Holds frame zero of idle with speed zero, so the sprite stands still while waiting.
            animator.Play(idleHash, 0, 0f);
            animator.speed = 0f;
        }

        private void BeginPlay()
        {
            waiting = false;
            framesSincePlayStarted = 0;

            // A jump chance of zero never jumps, even when Random.value returns zero.
            bool jump = jumpChance > 0f && Random.value < jumpChance;
            animator.speed = 1f;
            animator.Play(jump ? jumpHash : idleHash, 0, 0f);
        }

        private bool TryTakeOwnership()
        {
            StaggeredAnimation owner;

            // A slot held by a destroyed owner reads as null here, so it is free to take.
            if (currentOwner.TryGetValue(group, out owner) && owner && owner != this)
            {
                return false;
            }

            currentOwner[group] = this;
            return true;
        }

        private void ReleaseOwnership()
        {
            StaggeredAnimation owner;

            if (currentOwner.TryGetValue(group, out owner) && owner == this)
            {
                // Only the owner clears its group, so a non-owner cannot free another object's
                // slot.
                currentOwner[group] = null;
            }
        }
    }
}
