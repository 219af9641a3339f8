/*
 * Rotates a group of selected tans and their selection box together around the box centre while
 * the left mouse button is held, starting from the tans, box and press point given by
 * MultiPieceState. Enter records each tan's starting pose. Each Update turns the mouse movement
 * around the centre into a delta angle, accumulates it, and rebuilds every pose from the recorded
 * start. Unless LeftShift is held, angles snap to 5 degree steps. Release returns to
 * MultiPieceMode with the box; Escape first restores the recorded poses and flags the cancel.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Advent.Tangrams
{
    /*
     * Article that goes in-depth about Finite State Machines in games and how to create one:
     * https://gamedevelopment.tutsplus.com/articles/finite-state-machines-theory-and-implementation--gamedev-11867
     */

    /// <summary>
    /// In this state the player is rotating multiple pieces.
    /// </summary>
    public class MultiPieceRotate : TangramFSMState
    {
        public struct Data
        {
            public IList<Tan> tans;
            public Vector3 initMousePoint;
            public BoundingBox boundingBox;
        }

        public override string GetID => "MultiRotate";

        /// <summary>
        /// Own copy of the selection, refilled in Enter, because the list passed in belongs to
        /// MultiPieceState, which clears its own list whenever it is entered.
        /// </summary>
        private List<Tan> tans = new List<Tan>();
        /// <summary>
        /// Parallel to tans by index: initPositions[i] and initRotations[i] are tans[i]'s pose on
        /// entry, used as the base every frame and to undo on Escape.
        /// </summary>
        private List<Vector3> initPositions = new List<Vector3>();
        private List<Quaternion> initRotations = new List<Quaternion>();
        private Vector3 lastMousePoint;
        private Quaternion initBoxRotation;
        /// <summary>
        /// Product of every frame's delta since Enter, starting at identity; pieces are posed from
        /// this total, not from one frame's delta.
        /// </summary>
        private Quaternion workingRotation;
        private BoundingBox boundingBox;

        /// <summary>
        /// Snap step in degrees; rounding angle divided by this step keeps results on its
        /// multiples.
        /// </summary>
        private float rotationSnapAngle = 5.0f;

        public MultiPieceRotate(TangramFSM stateMachine)
         : base(stateMachine)
        { }

        /// <summary>
        /// Called when this state is entered by the state machine
        /// </summary>
        public override void Enter()
        {
            var data = (Data)Message;

            tans.Clear();
            tans.AddRange(data.tans);

            initPositions.Clear();
            initRotations.Clear();

            foreach (var tan in tans)
            {
                initPositions.Add(tan.transform.position);
                initRotations.Add(tan.transform.rotation);
            }

            lastMousePoint = data.initMousePoint;
            boundingBox = data.boundingBox;

            workingRotation = Quaternion.identity;
            // Kept so the box can be posed as the accumulated turn applied to this start, and
            // restored on Escape.
            initBoxRotation = boundingBox.rotation;

            // Unity's object truth test: the box is shown only when the reference is set and not
            // destroyed.
            if (TangramInputController.instance.multiSelectBox)
            {
                TangramInputController.instance.multiSelectBox.gameObject.SetActive(true);
            }

            TangramPuzzleController.instance?.MarkPuzzleDirty();
        }

        public override void Update()
        {
            // Get mouse position in world space.
            if (!TangramInputController.instance.GetMouseWorldPosition(out Vector3 mousePoint))
            {
                return;
            }

            RotatePieces(mousePoint);

            // Stored after rotating so the next frame measures only new mouse movement.
            lastMousePoint = mousePoint;

            // Escape pressed.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                for (int i = 0; i < tans.Count; i++)
                {
                    tans[i].transform.position = initPositions[i];
                    tans[i].transform.rotation = initRotations[i];
                }

                boundingBox.rotation = initBoxRotation;

                // cancelledPreviousAction makes MultiPieceState ignore the still-held button until
                // it is released.
                stateMachine.ChangeStateByID("MultiPieceMode", new MultiPieceState.Data { tans = tans, boundingBox = boundingBox, cancelledPreviousAction = true });
            }

            // Mouse button released.
            if (!Input.GetMouseButton(0))
            {
                // The same box goes back, so MultiPieceState keeps its rotation instead of
                // building a new box around the tans.
                stateMachine.ChangeStateByID("MultiPieceMode", new MultiPieceState.Data { tans = tans, boundingBox = boundingBox });
            }
        }

        public override void Exit()
        {
            if (TangramInputController.instance.multiSelectBox)
            {
                TangramInputController.instance.multiSelectBox.gameObject.SetActive(false);
            }

            TangramPuzzleController.instance?.RequestPuzzleSolveCheck();
        }

        /// <summary>
        /// The delta is the signed angle about z between the pivot-to-last-mouse and
        /// pivot-to-current-mouse vectors; mouse moving from (1,0) to (0,1) relative to the pivot
        /// gives 90 degrees.
        /// </summary>
        private void RotatePieces(Vector3 mousePoint)
        {
            // Pivot position.
            Vector3 pivot = boundingBox.center;

            // Calculate angle.
            float angle = Vector3.SignedAngle(lastMousePoint - pivot, mousePoint - pivot, Vector3.forward);

            // Calculate quaternion rotation.
            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);

            // Accumulate rotations in case this function gets skipped in a certain frame.
            workingRotation = workingRotation * rotation;

            bool shouldSnap = !Input.GetKey(KeyCode.LeftShift);

            Quaternion rotationToUse = workingRotation;

            // Rotate box.
            boundingBox.rotation = workingRotation * initBoxRotation;

            // Snap tan.
            if (shouldSnap)
            {
                float eulerZ = workingRotation.eulerAngles.z;
                // Example: z of 47.6 gives 47.6 / 5 = 9.52, rounded to 10, so 50 degrees; 358
                // rounds to 360, the same pose as 0.
                eulerZ = Mathf.Round(eulerZ / rotationSnapAngle) * rotationSnapAngle;

                rotationToUse = Quaternion.Euler(0, 0, eulerZ);
            }

            // Snap box.
            if (shouldSnap)
            {
                // The box snaps on its total angle, not on the delta, so it lands on an absolute 5
                // degree step even from an off-grid start; this replaces the unsnapped value set
                // above.
                float eulerZ = (workingRotation * initBoxRotation).eulerAngles.z;
                eulerZ = Mathf.Round(eulerZ / rotationSnapAngle) * rotationSnapAngle;

                boundingBox.rotation = Quaternion.Euler(0, 0, eulerZ);
            }

            int i = 0;
            // Apply new position and rotation.
            foreach (var tan in tans)
            {
                // We are applying the accumulated rotations, instead of using the new calculated rotation.
                tan.transform.position = TangramUtils.RotatePointAroundPivot(initPositions[i], pivot, rotationToUse.eulerAngles);
                // Pre-multiplying applies the group turn in world z on top of each tan's own
                // starting rotation.
                tan.transform.rotation = rotationToUse * initRotations[i];

                Debug.DrawLine(pivot, tan.transform.position, Color.magenta);
                i++;
            }

            TangramInputController.instance.SetMultiSelectBoxLinePositionsByBoundingBox(boundingBox);
        }
    }
}
