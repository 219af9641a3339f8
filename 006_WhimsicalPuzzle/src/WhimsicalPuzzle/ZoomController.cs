using System.Collections.Generic;
using Advent.Core;
using DG.Tweening;
using Templates.Games.Puzzle;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WhimsicalPuzzle
{
    public class ZoomController : MonoBehaviour
    {
        public Transform _boardContainer;
        /// <summary>
        /// Zoom is kept between minLimit and maxLimit, changed by zoomStepAmount per click.
        /// </summary>
        public float minLimit = 1.0f;
        public float maxLimit = 2f;
        public float zoomStepAmount = 0.1f;
        public float ZoomSpeed = 0.1f;
        public float currentZoom = 1f;
        public Vector2 panLimitMin = new Vector2(100, 100);
        public Vector2 panLimitMax = new Vector2(100, 100);
        public float panSpeed = 400f; // Speed of panning
        public float zoomPanMultiplier = 8f; // Controls how much panning limits expand when zooming
        public float winAnimationTime = 2f;
        private bool _canPan = true;

        private Vector3 _dragOrigin;
        private bool _isDragging;
        private Vector3 _initialPosition;

        private void Awake()
        {
            // Panning is turned off while a piece is dragged so that moving a piece does not also
            // move the board.
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PlayStateStarted, OnGameStarted);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnDragStarted);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PuzzlePieceDragEnded, OnDragEnded);
        }

        public void ZoomIn()
        {
            // A step that would go past maxLimit is skipped, so with 1.0, 2.0 and 0.1 floating
            // point error can stop zooming just short of 2.0.
            if (currentZoom + zoomStepAmount <= maxLimit)
            {
                currentZoom += zoomStepAmount;
                // The scale tweens over ZoomSpeed seconds, and currentZoom already holds the
                // target value.
                _boardContainer.DOScale(Vector3.one * currentZoom, ZoomSpeed);
                RecalibrateCamera();
            }
        }

        public void ZoomOut()
        {
            if (currentZoom - zoomStepAmount >= minLimit)
            {
                currentZoom -= zoomStepAmount;
                _boardContainer.DOScale(Vector3.one * currentZoom, ZoomSpeed);

                RecalibrateCamera();
            }
        }

        public void PlayWinAnimation() //Zooms in and moves to Middle Position on Game End
        {
            // The win animation scales to maxLimit and returns to the starting position, whatever
            // the current zoom.
            _boardContainer.DOScale(maxLimit, winAnimationTime);
            _boardContainer.DOMove(_initialPosition, winAnimationTime, true);
        }

        private void OnDragEnded(object e)
        {
            _canPan = true;
        }
        private void OnDragStarted(object e)
        {
            _canPan = false;
        }

        private void OnGameStarted(object e)
        {
            // A new round (Play again) ends the win animation and starts unzoomed.
            _boardContainer.DOKill(true);
            currentZoom = 1f;
            _boardContainer.localScale = Vector3.one;
        }

        private void OnGameEnded(object e)
        {
            // Panning stays off after the win so it does not fight the closing animation.
            _canPan = false;
            PlayWinAnimation();
        }

        // Start is called before the first frame update
        void Start()
        {
            // The starting position is the centre that every pan limit is measured from.
            _initialPosition = _boardContainer.position;
        }

        // Update is called once per frame
        void Update()
        {
            HandlePanning();
        }

        // Re-calibrate camera to ensure it's within bounds and apply limits
        private void RecalibrateCamera()
        {
            // Adjust pan limits based on zoom level (expand bounds when zoomed in)
            float dynamicMultiplier = Mathf.Lerp(1f, zoomPanMultiplier, currentZoom - 1f);

            Vector3 currentPosition = _boardContainer.position;

            // Apply pan limits relative to the initial position, adjusting based on zoom level
            currentPosition.x = Mathf.Clamp(currentPosition.x, _initialPosition.x - panLimitMin.x * dynamicMultiplier,
                _initialPosition.x + panLimitMax.x * dynamicMultiplier);
            currentPosition.y = Mathf.Clamp(currentPosition.y, _initialPosition.y - panLimitMin.y * dynamicMultiplier,
                _initialPosition.y + panLimitMax.y * dynamicMultiplier);

            // Moves back inside the limits, which may have shrunk after zooming out.
            _boardContainer.DOMove(currentPosition, ZoomSpeed, true);
        }

        private bool IsPointerOverUIObject()
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // RaycastAll goes through the EventSystem, so it finds UI under the pointer no matter
            // which camera draws it.
            List<RaycastResult> results = new List<RaycastResult>(); //Interesting trick I learned. Raycasting only works on UICam so user Even System to cast a second Ray
            EventSystem.current.RaycastAll(eventData, results);
            foreach (RaycastResult result in results)
            {
                if (result.gameObject.layer == LayerMask.NameToLayer("UI"))
                    return true;
            }

            return false;
        }
        
        private void HandlePanning()
        {
            // While over the UI or while panning is blocked, any drag in progress is dropped.
            if (!_canPan || IsPointerOverUIObject())
            {
                _isDragging = false;
                return;
            }
            // Detect mouse down to start dragging
            if (Input.GetMouseButtonDown(0))
            {
                _dragOrigin = Input.mousePosition;
                _isDragging = true;
                // The press frame only records the origin, and movement starts on the next frame.
                return;
            }
            // Detect mouse up to stop dragging
            else if (!Input.GetMouseButton(0))
            {
                _isDragging = false;
            }

            // Calculate and apply the pan based on mouse movement
            if (_isDragging)
            {
                // The mouse change is turned into a viewport fraction, so the pan speed does not
                // depend on screen resolution.
                Vector3 difference = Camera.main.ScreenToViewportPoint(_dragOrigin - Input.mousePosition);
                Vector3 move = new Vector3(difference.x * panSpeed, difference.y * panSpeed);
                // Panning is scaled by zoom so the board keeps pace with the cursor when it is
                // scaled up.
                move *= currentZoom;
                // Adjust camera position based on zoom level
                float dynamicMultiplier = Mathf.Lerp(1f, zoomPanMultiplier, currentZoom - 1f);

                // Clamp the camera position within limits relative to the initial position
                Vector3 newPosition = _boardContainer.position - move;
                newPosition.x = Mathf.Clamp(newPosition.x, _initialPosition.x - panLimitMin.x * dynamicMultiplier,
                    _initialPosition.x + panLimitMax.x * dynamicMultiplier);
                newPosition.y = Mathf.Clamp(newPosition.y, _initialPosition.y - panLimitMin.y * dynamicMultiplier,
                    _initialPosition.y + panLimitMax.y * dynamicMultiplier);

                _boardContainer.position = newPosition;
                // The origin is reset each frame, so each move uses only the change since the last
                // frame.
                _dragOrigin = Input.mousePosition;
            }
        }
    }
}
