/*
 * Provides linear mapping between ranges and RectTransform lookups as extension methods on
 * components and game objects.
 */
using System;
using UnityEngine;

namespace Advent.Core
{
    public static class GeneralUtils
    {
        /// <summary>
        /// Map a value from one range to another.
        /// </summary>
        public static float Map(float value, float leftMin, float leftMax, float rightMin, float rightMax)
        {
            // The result is not clamped to the output range: Map(5, 0, 10, 100, 200) gives 150,
            // and Map(15, 0, 10, 100, 200) gives 250.
            return rightMin + (value - leftMin) * (rightMax - rightMin) / (leftMax - leftMin);
        }

        public static RectTransform GetRectTransform(this Component component)
        {
            if (component == null) throw new ArgumentNullException("component");
            // The as cast yields null when the transform is a plain Transform rather than a
            // RectTransform.
            return component.transform as RectTransform;
        }

        public static RectTransform GetRectTransform(this GameObject gameObject)
        {
            if (gameObject == null) throw new ArgumentNullException("gameObject");
            return gameObject.transform as RectTransform;
        }
    }
}
