/*
 * Turns a mouse drag into a shot on the puck's rigidbody. Update reads the mouse: a press records
 * the start point and enters Dragging, moving past a small threshold draws the aim line, and
 * release computes the force in TryShoot and queues it. FixedUpdate applies the queued force in
 * the Moving state, waits until the puck is actually moving, and switches to EndMove once it slows
 * down. Every state change is broadcast through onStateChanged, and Reset returns everything to
 * Idle for the next turn.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace OtterGame
{
    public class DragAndShoot : MonoBehaviour
    {
        [Header("References")] public Transform startPosition;

        public Rigidbody rb;

        public GameObject puckTrail;

        public TrajectoryLine tl;

        [Header("Shot Settings")] public int totalShots;

        /// <summary>
        /// The x component is the lower clamp and y the upper clamp on the drag fraction
        /// percentRange; in Santa hat mode y is multiplied by santaHatPowerMultiplier.
        /// </summary>
        public Vector2 minMaxPower;

        /// <summary>
        /// Fraction of the smaller screen dimension that a drag must span to reach percentRange 1.
        /// </summary>
        public float maxDrag;

        public float power = 10f;
        public float santaHatPowerMultiplier = 1.25f;

        /// <summary>
        /// A shot whose clamped percentRange is below this is discarded, so if minMaxPower.x is at
        /// least minDrag, no shot is ever discarded.
        /// </summary>
        public float minDrag = 1f;

        /// <summary>
        /// The drag length in pixels is capped at maxLineLength and then scaled by lineScalar. With
        /// the defaults, a 200 pixel drag becomes min(200, 3) * 0.5 = 1.5 world units of aim line.
        /// </summary>
        public float lineScalar = 0.5f;

        public float maxLineLength = 3f;

        public bool ignoreDragInput = false;

        [Header("Gameplay")]
        public float goalieBlockForce = 4f;
    
        public Vector3 trajectoryLineOffset;

        [Header("Events")]
        public UnityEvent onTurnEnd;
        public UnityEvent onDragStart;
        public UnityEvent onDragEnd;
        public DragStateEvent onStateChanged;
        public SetSantaHatEvent onSetSantaHat;

        [Header("State")]
        public DragState CurrentState { get; private set; } = DragState.Idle;
        private bool blocked = false;
        private bool goalMade = false;
        /// <summary>
        /// False from the moment a shot is queued until speed passes 0.05, so the stop check cannot
        /// end the move before the force has taken effect.
        /// </summary>
        private bool movementStarted;
        
        [System.Serializable]
        public class DragStateEvent : UnityEvent<DragState>
        {
        }
        public enum DragState
        {
            Hidden,
            Idle,
            Dragging,
            Moving,
            EndMove
        }

        [System.Serializable]
        public class SetSantaHatEvent : UnityEvent<bool>
        {
        }

        /// <summary>
        /// Input runs in Update but the force is applied in FixedUpdate, so the shot is handed over
        /// through these two fields.
        /// </summary>
        private bool shotQueued = false;
        private Vector2 queuedForce;

        /// <summary>
        /// Without force, setting the current state again does nothing. Reset and HideVisual pass
        /// force so listeners are notified even when the state is unchanged.
        /// </summary>
        void SetState(DragState newState, bool force = false)
        {
            if (CurrentState == newState && !force) return;
            CurrentState = newState;
            onStateChanged?.Invoke(CurrentState);
        }


        private Camera cam;
    
        private Vector2 force;
        private Vector3 startPoint;
        private Vector3 endPoint;

        private Vector3 currentPoint;
        private bool dragStarted = false;

        /// <summary>
        /// Captured in Start so ResetRigidbodyDrag can undo the raised damping that a
        /// FrictionTrigger sets.
        /// </summary>
        private float defaultLinearDamping;
        private float defaultAngularDamping;

        private void Start()
        {
            cam = Camera.main;
            defaultLinearDamping = rb.linearDamping;
            defaultAngularDamping = rb.angularDamping;
            // Reset needs tl and puckTrail to be assigned before Start runs.
            Reset();
        }

        public void HideVisual()
        {
            SetState(DragState.Hidden, true);
        }

        public void Reset()
        {
            SetState(DragState.Idle, true);
            blocked = false;
            goalMade = false;
            ResetForces();
            dragStarted = false;
            tl.EndLine();
            ignoreDragInput = false;
            // Removes the trail's old points so no streak is drawn from the previous position.
            var tr = puckTrail.GetComponent<TrailRenderer>();
            if (tr)
                tr.Clear();
        }

        public void ResetForces()
        {
            rb.linearVelocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Reverses the velocity and scales it, for example (2,0,0) with a force of 4 becomes
        /// (-8,0,0). The blocked flag makes later GoalMade calls do nothing until Reset.
        /// </summary>
        public void OnGoalieCollided()
        {
            blocked = true;
            rb.linearVelocity = rb.linearVelocity * -goalieBlockForce;
            rb.angularVelocity = Vector3.zero; 
        }

        /// <summary>
        /// Records a goal once per shot and ignores it if the goalie already blocked the puck.
        /// </summary>
        public void GoalMade()
        {
            if (blocked)
            {
                return;
            }

            if (goalMade)
            {
                return;
            }

            goalMade = true;
        }

        /// <summary>
        /// The line ends opposite the drag direction, which matches the shot direction because
        /// TryShoot uses start minus end.
        /// </summary>
        private void RenderDragLine(Vector3 mouseDifference)
        {
            Vector3 originPos = transform.position;
            Vector3 stagnantPos = new Vector3(mouseDifference.x, mouseDifference.y, 0);

            float clampedMagnitude = Mathf.Min(mouseDifference.magnitude, maxLineLength);
            Vector3 dragPos = stagnantPos.normalized * (clampedMagnitude * lineScalar);
            tl.RenderLine(originPos + trajectoryLineOffset, originPos - dragPos + trajectoryLineOffset);
        }

        void Update()
        {
            // Handle input in Update for responsive dragging
            HandleInput();
        }

        void FixedUpdate()
        {
            // Handle physics manipulations in FixedUpdate for consistent physics
            HandleMovementPhysics();
        }

        private void HandleInput()
        {
            // A UI hit hides the line and skips input only before a drag has begun, so a drag in
            // progress continues over UI.
            if (IsPointerOverUIObject() && !dragStarted)
            {
                tl.EndLine();
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (ignoreDragInput)
                    return;

                startPoint = Input.mousePosition;
                onDragStart.Invoke();
                // Restores normal damping at the start of each aim.
                ResetRigidbodyDrag();
                SetState(DragState.Dragging);
            }

            if (Input.GetMouseButton(0))
            {
                if (ignoreDragInput)
                    return;

                currentPoint = Input.mousePosition;
                Vector3 direction = currentPoint - startPoint;

                // The threshold is 0.2 pixels; a press released without crossing it is not a drag
                // and fires no shot.
                if (direction.magnitude > 0.2f)
                {
                    dragStarted = true;
                }

                if (dragStarted)
                {
                    RenderDragLine(direction);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (ignoreDragInput)
                    return;

                if (dragStarted)
                {
                    TryShoot();
                    // Called for every completed drag, including one that TryShoot rejected as too
                    // weak.
                    GameManager.Instance.ShootTriggered();
                }

                onDragEnd.Invoke();
                tl.EndLine();
                dragStarted = false;
                ignoreDragInput = false;
            }
        }

    

        /// <summary>
        /// Does work only in Moving; after EndMove nothing runs until the next shot.
        /// </summary>
        private void HandleMovementPhysics()
        {
            if (CurrentState != DragState.Moving)
                return;

            if (shotQueued)
            {
                rb.linearVelocity = Vector2.zero;
                rb.angularVelocity = Vector3.zero;
                // AddForce with the default force mode acts during this single physics step, and
                // the return leaves movement checks to later steps.
                rb.AddForce(queuedForce);
                shotQueued = false;
                return;
            }

            if (!movementStarted)
            {
                if (rb.linearVelocity.magnitude > 0.05f)
                    movementStarted = true;

                return;
            }

            // Below 0.25 speed, the puck is stopped and the move ends.
            if (rb.linearVelocity.magnitude < 0.25f)
            {
                rb.linearVelocity = Vector2.zero;
                SetState(DragState.EndMove);
            }
        }


        public void ResetRigidbodyDrag()
        {
            rb.linearDamping = defaultLinearDamping;
            rb.angularDamping = defaultAngularDamping;
        }

        /// <summary>
        /// Example: on a 1920x1080 screen with maxDrag 0.5, a 270 pixel drag gives 270 / (1080 *
        /// 0.5) = 0.5, which is then clamped to [minMaxPower.x, powerMax]. With power 10 this gives
        /// a force of magnitude 5 along start minus end.
        /// </summary>
        private void TryShoot()
        {
            endPoint = Input.mousePosition;
            var forceMagnitude = startPoint - endPoint;
            
            int smallestDimension = Mathf.Min(Screen.width, Screen.height);
            var percentRange = forceMagnitude.magnitude / (smallestDimension * maxDrag);

            var powerMax = GameManager.Instance.IsSantaHatModeActive
                ? minMaxPower.y * santaHatPowerMultiplier
                : minMaxPower.y;
            percentRange = Mathf.Clamp(percentRange, minMaxPower.x, powerMax);

            var amountToAdd = (forceMagnitude.normalized * power) * percentRange;

            // Check if the shot is not strong enough to proceed
            if (percentRange < minDrag)
            {
                tl.EndLine();
                return;
            }
            
            // Stop the puck's current movement without resetting its rotation
            rb.linearVelocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            ignoreDragInput = true;

            var shotForce = new Vector3(amountToAdd.x, amountToAdd.y, 0f);
            
            // A clamped fraction above 0.5 plays the fast launch sound.
            if (percentRange > 0.5f)
            {
                SoundManager.Instance.PlayLaunchFast();
            
            }
            else
            {
                SoundManager.Instance.PlayLaunch();
            }
            QueueShot(shotForce);
        }

        /// <summary>
        /// The Vector2 parameter drops the z of shotForce, which is always 0. onTurnEnd fires at
        /// launch, not when the puck stops.
        /// </summary>
        private void QueueShot(Vector2 force)
        {
            queuedForce = force;
            shotQueued = true;
            movementStarted = false;
            ignoreDragInput = true;
            totalShots++;
            SetState(DragState.Moving);
            onTurnEnd?.Invoke();
        }

        /// <summary>
        /// Raycasts all UI at the mouse position. If the first result is the object named
        /// CurrentMoveDisplay, it does not count as UI, so a drag can begin over it.
        /// </summary>
        private bool IsPointerOverUIObject()
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            // Check if any relevant UI elements are under the pointer
            if (results.Count > 0)
            {
                // Specifically check for your "Current Move" UI element
                if (results[0].gameObject.name == "CurrentMoveDisplay")
                {
                    return false;
                }
            }

            return results.Count > 0;
        }
    }
}
