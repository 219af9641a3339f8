/*
 * Runs the boat level on top of the shared ski controller. Pauses are tracked by reason, so the
 * game stays paused until every reason is removed, and only the first reason added or the last one
 * removed raises the pause or unpause event. Those events, hooked in OnEnable, freeze and restore
 * the Animators on live level objects, and a dictionary keeps their original speeds. Object sets
 * scroll by placing each parallax object at a point computed from its spawn position. Collision
 * with the player is checked first against an animation window, then by item type, then by lane.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SkiGame
{
    public class BoatGameController : SkiGameController
    {
        // Ref the Buttons assigned via Editor
        [SerializeField] private GameObject upDownButtons;
        [Header("Play Area")]
        public PlayAreaDepthProfile depthProfile;
        
        /// <summary>
        /// Holds the speed each Animator had before it was frozen, so resuming restores that value
        /// rather than a fixed one. Entries exist only from a pause until the next resume.
        /// </summary>
        readonly Dictionary<Animator, float> pausedAnimatorSpeeds = new Dictionary<Animator, float>();

        /// <summary>
        /// A HashSet, so adding a reason twice has no extra effect and a single UnpauseGame call
        /// for that reason removes it.
        /// </summary>
        private readonly HashSet<BoatPauseReason> pauseReasons = new HashSet<BoatPauseReason>();

        /// <summary>
        /// Subscribing here and removing the handlers in OnDisable keeps them from being added
        /// twice when the object is re-enabled.
        /// </summary>
        private void OnEnable()
        {
            OnPaused += PauseLevelObjectAnimators;
            OnUnpaused += ResumeLevelObjectAnimators;
        }

        private void OnDisable()
        {
            OnPaused -= PauseLevelObjectAnimators;
            OnUnpaused -= ResumeLevelObjectAnimators;
        }

        public bool IsPausedFor(BoatPauseReason reason)
        {
            return pauseReasons.Contains(reason);
        }

        /// <summary>
        /// Returns early when pausing is not allowed or the reason is already present, so a
        /// repeated call neither raises the event again nor touches the menu.
        /// </summary>
        public void PauseGame(BoatPauseReason reason)
        {
            if (!PausingAllowed) return;
            if (!pauseReasons.Add(reason)) return;

            // Only the change from running to paused raises the event; a second reason added while
            // already paused just joins the set.
            bool wasRunning = !isPaused;
            isPaused = true;

            if (wasRunning)
            {
                RaisePaused();
            }

            // Only a Menu change is mirrored to the expandable UI; other reasons leave the menu as
            // it is.
            if (reason == BoatPauseReason.Menu)
            {
                SyncMenuToPauseReasons();
            }
        }

        public void UnpauseGame(BoatPauseReason reason)
        {
            // Removing a reason that was never added is ignored. The game unpauses only when this
            // was the last reason; with both Menu and another reason active, removing Menu keeps
            // the game paused.
            if (!pauseReasons.Remove(reason)) return;

            if (pauseReasons.Count == 0 && isPaused)
            {
                isPaused = false;
                RaiseUnpaused();
            }

            if (reason == BoatPauseReason.Menu)
            {
                SyncMenuToPauseReasons();
            }
        }

        /// <summary>
        /// Drops every reason at once and unpauses, then closes the menu, since Menu is no longer
        /// in the set.
        /// </summary>
        public void ClearAllPauseReasons()
        {
            pauseReasons.Clear();

            if (isPaused)
            {
                isPaused = false;
                RaiseUnpaused();
            }

            SyncMenuToPauseReasons();
        }

        /// <summary>
        /// The parameterless overrides map onto the Menu reason, but the unpause override clears
        /// all reasons, not just Menu.
        /// </summary>
        public override void PauseGame()
        {
            PauseGame(BoatPauseReason.Menu);
        }

        public override void UnpauseGame()
        {
            ClearAllPauseReasons();
        }

        /// <summary>
        /// Toggles only the Menu reason and does nothing while any other reason holds the game
        /// paused, so the menu can be neither opened nor closed over such a pause.
        /// </summary>
        public override void TogglePause()
        {
            if (!PausingAllowed) return;

            if (IsPausedByAnythingButMenu())
            {
                return;
            }

            if (IsPausedFor(BoatPauseReason.Menu))
            {
                UnpauseGame(BoatPauseReason.Menu);
            }
            else
            {
                PauseGame(BoatPauseReason.Menu);
            }
        }

        bool IsPausedByAnythingButMenu()
        {
            foreach (var reason in pauseReasons)
            {
                if (reason != BoatPauseReason.Menu)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Opens or closes the menu to match whether Menu is an active reason. It calls
        /// forceExpandUI only when the state differs, and does nothing when there is no expandUI.
        /// </summary>
        void SyncMenuToPauseReasons()
        {
            if (!expandUI) return;
            bool shouldBeOpen = IsPausedFor(BoatPauseReason.Menu);
            if (expandUI.IsOpen != shouldBeOpen)
            {
                expandUI.forceExpandUI(shouldBeOpen);
            }
        }

        /// <summary>
        /// Any frozen speeds from earlier are restored and forgotten first, so an Animator already
        /// at 0 is not recorded with 0 as the speed to return to.
        /// </summary>
        void PauseLevelObjectAnimators()
        {
            ResumeLevelObjectAnimators();

            for (int setIndex = 0; setIndex < objectSets.Count; setIndex++)
            {
                ObjectSetData set = objectSets[setIndex];
                for (int i = 0; i < set.levelObjects.Count; i++)
                {
                    LevelObject levelObject = set.levelObjects[i];
                    // Skips destroyed objects and objects sitting in the pool.
                    if (!levelObject || levelObject.insidePool)
                    {
                        continue;
                    }

                    // Inactive children are included, so Animators on currently hidden parts are
                    // frozen too.
                    Animator[] animators = levelObject.GetComponentsInChildren<Animator>(true);
                    for (int animatorIndex = 0; animatorIndex < animators.Length; animatorIndex++)
                    {
                        Animator animator = animators[animatorIndex];
                        // An Animator found under two level objects is recorded once, keeping its
                        // first real speed.
                        if (!animator || pausedAnimatorSpeeds.ContainsKey(animator))
                        {
                            continue;
                        }

                        pausedAnimatorSpeeds[animator] = animator.speed;
                        animator.speed = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Destroyed Animators are skipped, but the whole dictionary is cleared afterwards either
        /// way.
        /// </summary>
        void ResumeLevelObjectAnimators()
        {
            foreach (KeyValuePair<Animator, float> pausedAnimator in pausedAnimatorSpeeds)
            {
                if (!pausedAnimator.Key)
                {
                    continue;
                }

                pausedAnimator.Key.speed = pausedAnimator.Value;
            }

            pausedAnimatorSpeeds.Clear();
        }

        /// <summary>
        /// Each position is computed fresh from spawnStart plus a share of the full scroll
        /// distance. With speedFactor 0.5 and t 0.4, an object sits 0.2 of the way along. The
        /// smallest factor found, capped at 1, is stored for the finish and spawn checks. Objects
        /// without a ParallaxLevelObject are not moved here.
        /// </summary>
        protected override void ApplySetScroll(ObjectSetData set)
        {
            // Use per-object spawnStart positions for drift-free interpolation (no floating point accumulation)
            Vector3 totalMovement = endingLevelScrollPosition - startingLevelScrollPosition;
            float minSpeed = 1f;

            foreach (LevelObject lo in set.levelObjects)
            {
                if (lo == null || lo.insidePool) continue;
                
                if (lo.TryGetComponent<ParallaxLevelObject>(out var parallax))
                {
                    lo.transform.position = parallax.spawnStart + parallax.speedFactor * set.t * totalMovement;
                    if (parallax.speedFactor < minSpeed) minSpeed = parallax.speedFactor;
                }
            }

            set.slowestSpeedFactor = minSpeed;
        }

        /// <summary>
        /// Example: with a slowest factor of 0.5 the set finishes at t 2, when the slowest layer
        /// has covered the full distance. The 0.0001 floor avoids dividing by zero.
        /// </summary>
        protected override bool IsSetFinished(ObjectSetData set)
        {
            // Each layer travels slowestSpeed/speedFactor times as far as the fastest layer.
            // Multiplying by slowest inverts so all units travel the same world distance.
            return set.t >= 1f / Mathf.Max(set.slowestSpeedFactor, 0.0001f);
        }

        /// <summary>
        /// Example: with a slowest factor of 0.5, the next set spawns once t passes 1.
        /// </summary>
        protected override bool ShouldSpawnNextSet(ObjectSetData set)
        {
            // Spawn the next set once the current one is halfway along.
            // Multiplying by slowest keeps this consistent across layers of different speeds.
            return set.t * set.slowestSpeedFactor > 0.5f;
        }

        protected override void DepthSortAllObjects()
        {
            // Not needed, everything is on the same plane so everything has the same sorting group level at 1.
            return;
        }

        /// <summary>
        /// The checks run in this order. A closed animation window blocks even pickups. Pickups
        /// then always collide. A missing depth profile lets everything collide. Otherwise a null
        /// object or player blocks collision, and the profile compares the two y positions.
        /// </summary>
        public override bool CollisionAllowedWithPlayer(LevelObject obj)
        {
            // Per-object animation window (monster windup/attack/recovery).
            if (obj && obj.TryGetComponent<AnimationFrameCollisionWindow>(out var animWindow))
            {
                if (!animWindow.CollisionAllowedNow) return false;
            }

            // Pickups can always be collected
            if (obj is ItemPickup) return true;

            // No profile = all objects collide
            if (depthProfile == null) return true;

            if (obj == null || player == null) return false;

            // Same lane = collide, different lane = pass through
            return depthProfile.IsSameLane(obj.transform.position.y, player.transform.position.y);
        }

        /// <summary>
        /// Ref to the Buttons assigned via Editor
        /// </summary>
        public void ToggleUpDownButtons ()
        {
            // Flips the active state of the assigned button group on each call.
            upDownButtons.SetActive(!upDownButtons.activeSelf);
        }
    }
}
