using System;
using UnityEngine;

namespace SkiGame
{
    /// <summary>
    /// Controls whether a LevelObject can collide with the player based on
    /// where we are in a per-state animation (e.g. monster windup/attack/recovery).
    ///
    /// Uses an Animator on the same GameObject or one of its children.
    /// </summary>
    public class AnimationFrameCollisionWindow : MonoBehaviour
    {
        [Serializable]
        public class FrameWindow
        {
            public string stateName;
            public int firstFrame;
            public int lastFrame;
        }

        /// <summary>
        /// Frames are computed from time, not read from the clip. This must match the rate the clip
        /// was authored at.
        /// </summary>
        public float frameRate = 12f;
        public FrameWindow[] windows = new FrameWindow[]
        {
            new FrameWindow { stateName = "Idle", firstFrame = 10, lastFrame = 25 },
            new FrameWindow { stateName = "Jump", firstFrame = 2, lastFrame = 10 }
        };

        [Header("Debug")]
        public bool logCurrentFrame = false;

        Animator animator;

        /// <summary>
        /// True when the current animator state is within a configured window.
        /// If no window matches the current state, collision is disallowed.
        /// If no animator or no windows are present, defaults to allowed.
        /// </summary>
        public bool CollisionAllowedNow
        {
            get
            {
                if (!animator) return true;
                if (windows == null || windows.Length == 0) return true;

                var info = animator.GetCurrentAnimatorStateInfo(0);
                int currentFrame = FrameOf(info);

                for (int i = 0; i < windows.Length; i++)
                {
                    var w = windows[i];
                    if (w == null || string.IsNullOrWhiteSpace(w.stateName)) continue;
                    if (!info.IsName(w.stateName)) continue;
                    return currentFrame >= w.firstFrame && currentFrame <= w.lastFrame;
                }

                return false;
            }
        }

        void Awake()
        {
            animator = GetComponent<Animator>();
            // The search includes inactive children.
            if (!animator) animator = GetComponentInChildren<Animator>(true);
        }

        int FrameOf(AnimatorStateInfo info)
        {
            // Looping states wrap to the current cycle, and non-looping states hold at the last
            // frame. Example: normalizedTime 2.4 on a 2-second loop at 12 fps gives 0.4 * 2 * 12 =
            // frame 9.
            float n = info.loop ? (info.normalizedTime % 1f) : Mathf.Clamp01(info.normalizedTime);
            return Mathf.FloorToInt(n * info.length * frameRate);
        }
    }
}
