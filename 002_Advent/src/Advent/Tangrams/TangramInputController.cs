/*
 * Turns pointer input into piece manipulation through a TangramFSM built in Awake from idle,
 * box-select, single-piece and multi-piece states, stepped from Update while enabled. Each frame
 * it first projects the mouse onto the z = 0 plane so states can read a world position through
 * GetMouseWorldPosition. It also drives the main orthographic camera: zoom buttons change its size
 * within limits, and each loaded level sets its position and size, with an extra zoom-out on
 * tablets. Completing a level returns the machine to its first state, and a static instance field
 * exposes the controller to other code.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Advent.Tangrams
{
    public class TangramInputController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake with no duplicate check, so the last controller to wake is the one
        /// referenced.
        /// </summary>
        public static TangramInputController instance;

        /// <summary>
        /// Built in Awake; replacing it from outside discards the states registered there.
        /// </summary>
        public TangramFSM stateMachine;

        public TangramPieceController pieceController;
        public TangramPuzzleController puzzleController;

        public Canvas canvas;
        public TMP_Text debugText;
        public Image boxSelectImage; // The box that gets drawn on the viewport when selecting multiple objects on the tangram.
        public LineRenderer multiSelectBox;

        [Header("Camera Zoom")]
        [SerializeField] private float minOrthographicSize = 5f;
        [SerializeField] private float maxOrthographicSize = 10f;
        [SerializeField] private float zoomStep = 1f;
        /// <summary>
        /// Added to a level's orthographic size on tablets, so a larger value shows more of the
        /// board on those devices.
        /// </summary>
        [SerializeField] private float tabletLevelZoomOutOffset = 2f;

        [Header("Mouse Position")]
        private Plane gamePlane;
        private bool mouseWorldPositionAvailable;
        private Vector3 mouseWorldPosition;

        /// <summary>
        /// When false, Update skips stepping the machine but still samples the mouse and writes
        /// debug text.
        /// </summary>
        private bool stateMachineEnabled = true;
        public bool StateMachineEnabled
        {
            get => stateMachineEnabled;
            set => stateMachineEnabled = value;
        }

        private void Awake()
        {
            instance = this;
            gamePlane = new Plane(Vector3.forward, Vector3.zero);

            stateMachine = new TangramFSM();
            // Idle must stay at index 0: the initial state and ResetStateMachine both use
            // states[0], so new states go after it.
            stateMachine.states.Add(new Idle(stateMachine));
            stateMachine.states.Add(new BoxSelect(stateMachine));

            stateMachine.states.Add(new SinglePieceState(stateMachine));
            stateMachine.states.Add(new SinglePieceTranslate(stateMachine));
            stateMachine.states.Add(new SinglePieceRotation(stateMachine));

            stateMachine.states.Add(new MultiPieceState(stateMachine));
            stateMachine.states.Add(new MultiPieceTranslate(stateMachine));
            stateMachine.states.Add(new MultiPieceRotate(stateMachine));

            stateMachine.SetInitialState(stateMachine.states[0]);
            stateMachine.Start();
        }

        private void OnEnable()
        {
            // These are static events, so the matching removal in OnDisable keeps a disabled or
            // destroyed controller from being called.
            LevelsManager.OnLevelLoaded += ApplyLevelCameraSettings;
            LevelsManager.OnLevelCompleted += DeselectPieces;
        }

        private void OnDisable()
        {
            LevelsManager.OnLevelLoaded -= ApplyLevelCameraSettings;
            LevelsManager.OnLevelCompleted -= DeselectPieces;
        }

        void DeselectPieces(TangramLevel level, int index)
        {
            // Finishing a level drops any selection or in-progress drag by returning to the first
            // state.
            ResetStateMachine();
        }

        // Update is called once per frame
        void Update()
        {
            // Sampled before the machine updates so every state sees this frame's mouse position.
            StoreMouseWorldPositionIfAvailable();
            DisplayDebugMessage("Current State: " + stateMachine.CurrentState.GetID + " " + (StateMachineEnabled ? "" : "(Disabled)"));

            if (StateMachineEnabled && stateMachine != null)
            {
                stateMachine.Update();
            }

            // The solved check only runs while the puzzle controller registers collisions, and its
            // message overwrites the state text written above.
            if (puzzleController && puzzleController.collisionRegistrationEnabled)
            {
                // A solved puzzle is reported as finished only when the machine is not mid-move.
                bool completed = AtNeutralState();
                if (puzzleController.IsPuzzleSolved())
                {
                    if (completed)
                    {
                        DisplayDebugMessage("Puzzle Complete!");
                    }
                    else
                    {
                        DisplayDebugMessage("Puzzle Complete! (But finish your move first)");
                    }
                    
                }
            }
        }

        /// <summary>
        /// Moves machine to its inital state.
        /// </summary>
        public void ResetStateMachine()
        {
            if (stateMachine != null)
            {
                // Index 0 is the Idle state registered in Awake; null is passed as the second
                // argument.
                stateMachine.ChangeState(stateMachine.states[0], null);
            }
        }

        /// <summary>
        /// Checks if the state machine is at a neutral state where it can be considered "done" or not processing input.
        /// </summary>
        /// <returns></returns>
        public bool AtNeutralState()
        {
            string id = stateMachine.CurrentState.GetID;
            // Compares state IDs as strings, so renaming an ID changes this result; any other ID
            // counts as busy.
            if (id == "IdleState" || id == "SinglePieceMode" || id == "MultiPieceMode")
            {
                return true;
            }
            return false;
        }

        private void StoreMouseWorldPositionIfAvailable()
        {
            // Cleared first so a ray that misses the plane leaves the flag false for this frame
            // while the old position remains stored.
            mouseWorldPositionAvailable = false;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Raycast fails when the ray is parallel to the plane or points away from it.
            if (gamePlane.Raycast(ray, out float enter))
            {
                mouseWorldPosition = ray.GetPoint(enter);
                mouseWorldPositionAvailable = true;
            }
        }

        /// <summary>
        /// Sets the given paramater to the most recently stored mouse position. Returns false if the mouse position could not be retrieved this frame.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool GetMouseWorldPosition(out Vector3 point)
        {
            // When unavailable this still hands back the last stored position, so callers must
            // check the return value.
            point = mouseWorldPosition;
            return mouseWorldPositionAvailable;
        }

        public static bool IsPointerOverUI()
        {
            if (EventSystem.current == null)
            {
                return false;
            }

            // While any touch exists only touches are tested; the mouse pointer is checked only
            // when there are none.
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
                    {
                        return true;
                    }
                }
                return false;
            }

            return EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Returns a world-space rectangle that represents the visible play area.
        /// </summary>
        public Rect GetPlayAreaWorldBounds()
        {
            Camera camera = Camera.main;
            if (camera == null || camera.orthographic == false)
            {
                // Without an orthographic main camera the bounds are effectively unlimited,
                // 2,000,000 units square around the origin.
                return new Rect(-1000000f, -1000000f, 2000000f, 2000000f);
            }
            float orthographicSize = camera.orthographicSize;
            // Orthographic size is half the view height, and half width is that times the aspect;
            // size 5 at aspect 1.6 gives a 16 by 10 rectangle centred on the camera.
            float halfWidth = (orthographicSize * camera.aspect);
            Vector3 center = camera.transform.position;

            return new Rect(center.x - halfWidth, center.y - orthographicSize, halfWidth * 2f, orthographicSize * 2f);
        }

        /// <summary>
        /// Displays the given message on the input controller's debug text if the object for it was assigned to the input controller.
        /// </summary>
        /// <param name="message"></param>
        public void DisplayDebugMessage(string message)
        {
            if (debugText)
            {
                debugText.text = message;
            }
        }

        public void ZoomIn()
        {
            // A smaller orthographic size shows less of the world, so zooming in subtracts the
            // step.
            ZoomBy(-zoomStep);
        }

        public void ZoomOut()
        {
            ZoomBy(zoomStep);
        }

        private void ZoomBy(float sizeDelta)
        {
            Camera camera = Camera.main;
            if (camera == null || camera.orthographic == false)
            {
                return;
            }
            float nextSize = camera.orthographicSize + sizeDelta;
            // E.g. size 9.5 plus a step of 1 gives 10.5, clamped down to the default maximum of
            // 10.
            camera.orthographicSize = Mathf.Clamp(nextSize, minOrthographicSize, maxOrthographicSize);
        }

        private void ApplyLevelCameraSettings(TangramLevel level, int index)
        {
            if (level == null)
            {
                return;
            }
            Camera camera = Camera.main;
            if (camera == null || camera.orthographic == false)
            {
                return;
            }
            // z is fixed at -10, keeping the camera 10 units from the z = 0 game plane whatever
            // the level offset.
            camera.transform.position = new Vector3(level.cameraOffset.x, level.cameraOffset.y, -10);
            // A size of zero or less keeps the current size, including any manual zoom.
            if (level.cameraOrthographicSize > 0)
            {
                // Not clamped to the zoom limits, so a level can set a size outside them.
                camera.orthographicSize = GetLevelCameraZoom(level);
            }
        }

        private float GetLevelCameraZoom(TangramLevel level)
        {
            float zoom = level.cameraOrthographicSize;
            if (IsTabletDevice())
            {
                zoom += tabletLevelZoomOutOffset;
            }
            return zoom;
        }

        private bool IsTabletDevice()
        {
            // A tablet here is a mobile device whose screen diagonal is over 7 inches.
            return DeviceUtils.isMobileDevice() && DeviceUtils.DeviceDiagonalSizeInInches() > 7f;
        }

        /// <summary>
        /// Sets the screen-box line's positions in relation to a given bounding box and optional handle position (which adds a line going from the center of the base of the bounding box outwards).
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="handlePos"></param>
        public void SetMultiSelectBoxLinePositionsByBoundingBox(BoundingBox boundingBox, Vector3? handlePos = null)
        {
            if (multiSelectBox)
            {
                boundingBox.GetCorners(out Vector3 cornerA, out Vector3 cornerB, out Vector3 cornerC, out Vector3 cornerD);
                // Midpoint of corners A and B, where the handle line meets the box.
                Vector3 center = Vector3.Lerp(cornerA, cornerB, 0.5f);

                if (handlePos.HasValue)
                {
                    // Seven points: handle to the base midpoint, then around the box through A, C,
                    // D and B and back to the midpoint to close the outline.
                    multiSelectBox.positionCount = 7;
                    multiSelectBox.SetPosition(0, handlePos.Value);
                    multiSelectBox.SetPosition(1, center);
                    multiSelectBox.SetPosition(2, cornerA);
                    multiSelectBox.SetPosition(3, cornerC);
                    multiSelectBox.SetPosition(4, cornerD);
                    multiSelectBox.SetPosition(5, cornerB);
                    multiSelectBox.SetPosition(6, center);
                }
                else
                {
                    // Four points without a handle; the segment from B back to A is drawn only if
                    // the line renderer loops.
                    multiSelectBox.positionCount = 4;
                    multiSelectBox.SetPosition(0, cornerA);
                    multiSelectBox.SetPosition(1, cornerC);
                    multiSelectBox.SetPosition(2, cornerD);
                    multiSelectBox.SetPosition(3, cornerB);
                }
            }
        }
    }
}
