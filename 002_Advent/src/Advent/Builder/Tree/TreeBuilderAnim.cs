/*
 * Serializable settings for one frame animation of a tree animal: its frames, whether it loops, a
 * loop-count range, optional random waits and which animation plays next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Builder.Tree
{
    [Serializable]
    public class TreeBuilderAnim
    {
        public enum NextAnimationType
        {
            None,
            Idle,
            OptionalAnimation
        }

        [Header("Properties")]
        public List<Sprite> sprites = new List<Sprite>();
        public bool loop = false;

        [Min(1)]
        public int minimumLoopCount = 1;
        [Min(1)]
        public int maximumLoopCount = 3;

        public bool randomDelayBefore = false;
        public bool randomDelayAfter = false;

        [Header("Transition")]
        public NextAnimationType nextAnimation = NextAnimationType.None;
        /// <summary>
        /// Index into the animal's optionalAnims list. It is read only when nextAnimation is
        /// OptionalAnimation.
        /// </summary>
        [Min(0)]
        public int optionalAnimationIndex = 0;
    }
}
