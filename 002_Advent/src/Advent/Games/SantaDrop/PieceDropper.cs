/*
 * Moves the dropper sideways within limits narrowed by the held piece's width and carries that
 * piece with it until Drop hands it to physics. Mouse following runs in Update off mobile, arrow
 * and A/D keys work on every device, and touch drags arrive from GameManager through
 * UpdateDropperLocationMobile. An isEnabled flag stops Update's movement; it is toggled directly
 * or by pause and unpause events from EventManager.
 */
using UnityEngine;
using Advent.Core;
using System.Collections;

namespace Advent.Games.SantaDrop
{
    public class PieceDropper : MonoBehaviour
    {
        /// <summary>
        /// Event names registered in Start and removed in OnDestroy.
        /// </summary>
        public static string PAUSE_DROPPER_EVENT         = "SantaDrop_Pause";
        public static string UNPAUSE_DROPPER_EVENT       = "SantaDrop_Unpause";

        /// <summary>
        /// Raw world limits; the X limits are narrowed by half the held piece's width before use.
        /// </summary>
        [SerializeField] private float minXPosition;
        [SerializeField] private float maxXPosition;
        [SerializeField] private float minYPosition;
        [SerializeField] private float maxYPosition;

        [SerializeField] private float dropperSpeed                 = 1f;
        /// <summary>
        /// Converts touch pixel deltas into world units.
        /// </summary>
        [SerializeField] private float dropperMobileSpeedFactor     = 0.01f;

        /// <summary>
        /// Effective X limits set by UpdateDropperBoundries; they stay 0 until a piece is first
        /// held, pinning X there.
        /// </summary>
        private float currentMinXPosition;
        private float currentMaxXPosition;

        private bool isEnabled = true;

        private Camera mainCamera;
        /// <summary>
        /// Last mouse world point; the dropper moves only when the mouse moves, so keyboard moves
        /// are not undone by a still mouse.
        /// </summary>
        Vector3 oldMouseLocation = Vector3.zero;

        private GamePiece currentlyHeldPiece;

        public delegate void OnPieceDropped(GamePiece gamePiece);
        public static event OnPieceDropped onPieceDropped;

        private void Start()
        {
            mainCamera = Camera.main;

            Advent.Core.EventManager.instance.AddEventListener(PAUSE_DROPPER_EVENT, Pause);
            Advent.Core.EventManager.instance.AddEventListener(UNPAUSE_DROPPER_EVENT, Unpause);

        }

        void Update()
        {
            // Disabled stops mouse and keyboard movement; touch moves are gated by GameManager
            // instead.
            if (!isEnabled)
            {
                return;
            }

            if (!DeviceUtils.isMobileDevice())
            {
                UpdateDropperLocation();
            }


            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
            {
                UpdateDropperLocationKeyboard(true, Time.deltaTime);
            }

            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
            {
                UpdateDropperLocationKeyboard(false, Time.deltaTime);
            }

        }

        private void UpdateDropperLocation()
        {
            // The z value is the camera's negated z, so the point lands on the z = 0 plane for a
            // camera on the z axis.
            Vector3 mousePos = mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -mainCamera.transform.position.z));

            if (oldMouseLocation == mousePos)
            {
                return;
            }

            float newX = Mathf.Clamp(mousePos.x, currentMinXPosition, currentMaxXPosition);
            // Y keeps its current value, clamped into the Y range.
            float newY = Mathf.Clamp(transform.position.y, minYPosition, maxYPosition);

            SetPosition(new Vector3(newX, newY, transform.position.z));
            oldMouseLocation = mousePos;
        }

        private void UpdateDropperLocationKeyboard(bool isRight, float deltaTime)
        {

            float newX;

            if (isRight)
            {
                // Speed is in units per second: at speed 1 and a 0.016 second frame the dropper
                // moves 0.016; holding both keys cancels out.
                newX = Mathf.Min(transform.position.x + dropperSpeed * deltaTime, currentMaxXPosition);
            }
            else
            {
                newX = Mathf.Max(transform.position.x - dropperSpeed * deltaTime, currentMinXPosition);
            }

            SetPosition(new Vector3(newX, transform.position.y, transform.position.z));
        }

        public void UpdateDropperLocationMobile(float distance)
        {
            // A 50 pixel drag at factor 0.01 moves 0.5 units, then clamps to the limits.
            float newX = Mathf.Clamp(transform.position.x + distance * dropperMobileSpeedFactor, currentMinXPosition, currentMaxXPosition);
            float newY = Mathf.Clamp(transform.position.y, minYPosition, maxYPosition);

            SetPosition(new Vector3(newX, newY, transform.position.z));
        }

        private void UpdateDropperBoundries(GamePiece gp)
        {
            if (gp == null)
            {
                return;
            }

            float spriteWidth = gp.MySpriteRenderer.bounds.size.x;

            // With limits -2 and 2 and a piece 1 unit wide, the range becomes -1.5 to 1.5, and the
            // current position is clamped into it.
            currentMinXPosition = minXPosition + spriteWidth / 2f;
            currentMaxXPosition = maxXPosition - spriteWidth / 2f;

            float newX = Mathf.Clamp(transform.position.x, currentMinXPosition, currentMaxXPosition);
            SetPosition(new Vector3(newX, transform.position.y, transform.position.z));
        }

        public void Drop()
        {
            if (currentlyHeldPiece == null)
            {
                return;
            }

            // Physics starts before listeners hear of the drop; clearing the reference stops
            // SetPosition from dragging the piece after release.
            currentlyHeldPiece.EnablePhysics();
            onPieceDropped?.Invoke(currentlyHeldPiece);
            currentlyHeldPiece = null;
        }

        public void SetCurrentlyHeldPiece(GamePiece piece)
        {
            if (piece != null)
            {
                currentlyHeldPiece = piece;
                UpdateDropperBoundries(currentlyHeldPiece);
            }

        }

        public GamePiece ClearCurrentlyHeldPiece()
        {
            // Hands over the held piece and forgets it; returns null when nothing is held.
            if (currentlyHeldPiece != null)
            {
                GamePiece gp = currentlyHeldPiece;
                currentlyHeldPiece = null;
                return gp;
            }

            return null;
        }

        public void EnableDropperWithDelay()
        {
            StartCoroutine(EnableDropperDelay());
        }

        IEnumerator EnableDropperDelay()
        {
            // A zero-second wait still defers the change to a later frame.
            yield return new WaitForSeconds(0.0f);
            SetEnabled(true);
        }

        public void DisableDropperWithDelay()
        {
            StartCoroutine(DisableDropperDelay());
        }

        IEnumerator DisableDropperDelay()
        {
            yield return new WaitForSeconds(0.0f);
            SetEnabled(false);
        }

        public void Pause(object e)
        {
            // EventManager callback; the event argument is not used.
            SetEnabled(false);
        }

        public void Unpause(object e)
        {
            EnableDropperWithDelay();
        }

        public void SetEnabled(bool enabled)
        {
            isEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return isEnabled;
        }

        private void SetPosition(Vector3 position)
        {
            transform.position = position;
            // The held piece sits exactly at the dropper's position.
            if (currentlyHeldPiece)
                currentlyHeldPiece.transform.position = transform.position;
        }

        public void ResetPosition()
        {
            // Centres between the raw X limits, not the narrowed ones.
            SetPosition(new Vector3((maxXPosition + minXPosition) / 2f, transform.position.y, transform.position.z));
        }

        public bool isHoldingGamePiece(GamePiece piece)
        {
            // Reference comparison, so null matches when nothing is held.
            return piece == currentlyHeldPiece;
        }

        private void OnDestroy()
        {
            Advent.Core.EventManager.instance.RemoveEventListener(PAUSE_DROPPER_EVENT, Pause);
            Advent.Core.EventManager.instance.RemoveEventListener(UNPAUSE_DROPPER_EVENT, Unpause);
        }
    }
}
