/*
 * Adds button-driven zoom to ScrollingSceneCamera by tweening the camera's orthographic size with
 * DOTween. Awake records the starting size, and each step is clamped against limits relative to
 * that size.
 */
using Advent.Core;
using DG.Tweening;
using UnityEngine;

namespace Advent.Builder
{
    public class ScrollingSceneCameraWithButtonZoom : ScrollingSceneCamera
    {
        private Camera cam;
        private float initialZoom;
        public float zoomIncrement;
        public float zoomAnimationLength;

        private void Awake()
        {
            cam = GetComponent<Camera>();

            initialZoom = cam.orthographicSize;
        }

        public virtual void AnimateZoomIn()
        {
            if (!enableZooming) return;

            // The lower bound is initialZoom + zoomLimits.y and the upper bound is initialZoom +
            // zoomLimits.x. For example, with an initial size of 5, limits (2, -1) and an
            // increment of 1, the size 4 stays 4 and then stops there.
            float zoom = Mathf.Clamp(cam.orthographicSize - zoomIncrement, initialZoom + zoomLimits.y, initialZoom + zoomLimits.x);
            cam.DOOrthoSize(zoom, zoomAnimationLength);
        }

        public virtual void AnimateZoomOut()
        {
            if (!enableZooming) return;

            float zoom = Mathf.Clamp(cam.orthographicSize + zoomIncrement, initialZoom + zoomLimits.y, initialZoom + zoomLimits.x);
            cam.DOOrthoSize(zoom, zoomAnimationLength);
        }
    }
}
