/*
 * Uses DOTween to move a camera's orthographic size between its value at Start and a zoomed-in
 * size.
 */
using UnityEngine;
using DG.Tweening;

namespace Advent.Games.TileSlider
{
    public class SlidePuzzleCameraController : MonoBehaviour
    {
        public float returnAnimationLength = 1;
        private Camera controlledCamera;

        private float initialZoom;

        void Start()
        {
            // Prefers a Camera on this object and falls back to Camera.main.
            if(!controlledCamera) controlledCamera = this.gameObject.GetComponent<Camera>();
            
            if (!controlledCamera) controlledCamera = Camera.main;

            initialZoom = controlledCamera.orthographicSize;
        }

        public void AnimateReturnCamera()
        {
            controlledCamera.DOOrthoSize(initialZoom, returnAnimationLength);
        }

        public void AnimateZoomedInCamera()
        {
            // A smaller orthographic size zooms in, for example 6 / 1.5 = 4.
            controlledCamera.DOOrthoSize(initialZoom / 1.5f, returnAnimationLength);
        }
    }
}
