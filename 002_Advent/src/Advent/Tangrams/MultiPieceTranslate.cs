/*
 * Drags a group of selected tans and their selection box by the mouse offset from the press point,
 * entered from MultiPieceState while the button is held. Each Update rebuilds positions from the
 * starting ones plus the offset, pushes the group back inside the play area, and, unless LeftShift
 * is held, asks the snap helper for an edge snap and previews it. Release returns to
 * MultiPieceMode with the moved box; Escape restores the start positions and drops the snap. Exit
 * applies the last frame's snap, if any, to every tan and the box, then asks for a solve check.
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
    /// This state is for translating multiple pieces.
    /// </summary>
    public class MultiPieceTranslate : TangramFSMState
    {
        public struct Data
        {
            public IList<Tan> tans;
            public Vector3 initMousePoint;
            public BoundingBox boundingBox;
        }

        public MultiPieceTranslate(TangramFSM stateMachine)
            : base(stateMachine)
        { }

        public override string GetID => "MultiTranslate";

        private List<Tan> tans = new List<Tan>();
        private Vector3 initMousePoint;
        /// <summary>
        /// Parallel to tans by index: initPositions[i] is tans[i]'s position on entry, the base for
        /// every frame and the undo target on Escape.
        /// </summary>
        private List<Vector3> initPositions = new List<Vector3>();
        private BoundingBox boundingBox;
        /// <summary>
        /// Box centre on entry; the box takes the same offset and correction as the pieces so it
        /// stays around them.
        /// </summary>
        private Vector3 initBoundingBoxPosition;
        /// <summary>
        /// Holds only the most recent frame's result; Exit reads it to decide whether to snap.
        /// </summary>
        private bool foundSnap = false;
        private TangramSnapHelper.Snap snap;

        /// <summary>
        /// Called when this state is entered by the state machine
        /// </summary>
        public override void Enter()
        {
            var data = (Data)Message;

            tans.Clear();
            tans.AddRange(data.tans);

            initPositions.Clear();

            foreach (var tan in tans)
            {
                initPositions.Add(tan.transform.position);
            }

            initMousePoint = data.initMousePoint;
            boundingBox = data.boundingBox;

            initBoundingBoxPosition = boundingBox.center;

            foundSnap = false;
            // Reset so no snap from an earlier drag can be read before the first search of this
            // one.
            snap = new TangramSnapHelper.Snap();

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

            // Move pieces.
            Vector3 offset = mousePoint - initMousePoint;

            for (int i = 0; i < tans.Count; i++)
            {
                // Start plus total offset, so a frame skipped by the early return loses nothing;
                // start (2,1,0), press (0,0,0) and mouse (0.5,-1,0) give (2.5,0,0).
                tans[i].transform.position = initPositions[i] + offset;
            }

            boundingBox.center = initBoundingBoxPosition + offset;

            // Stop pieces from leaving the play area bounds.
            Vector3 boundsCorrection = TangramUtils.GetScreenBoundsCorrection(TangramUtils.GetBoundingBoxContainingTans(tans), TangramInputController.instance.GetPlayAreaWorldBounds());

            // A non-zero correction is added to every tan and to the box alike, so the group keeps
            // its layout.
            if (boundsCorrection != Vector3.zero)
            {
                foreach (Tan tan in tans)
                {
                    tan.transform.position += boundsCorrection;
                }

                boundingBox.center += boundsCorrection;
            }

            TangramPieceController pieceController = TangramInputController.instance.pieceController;

            // Snap nearest tans to edge.
            foundSnap = false;
            // Holding LeftShift skips the search, so foundSnap stays false and the pieces stay
            // exactly where dragged.
            if (!Input.GetKey(KeyCode.LeftShift))
            {
                foundSnap = pieceController.snapHelper.SnapTansToEdge(tans, out snap);
            }

            // Found snap for this piece.
            if (foundSnap)
            {
                DisplayVisualTans();
            }
            // Didn't find a snap.
            else
            {
                HideVisualizerTans();
            }

            // Escape pressed.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                for (int i = 0; i < tans.Count; i++)
                {
                    tans[i].transform.position = initPositions[i];
                }

                boundingBox.center = initBoundingBoxPosition;

                // Cleared so Exit does not snap the restored pieces.
                foundSnap = false;

                // Go to multi piece state, but cancel past action.
                stateMachine.ChangeStateByID("MultiPieceMode", new MultiPieceState.Data { tans = tans, boundingBox = boundingBox, cancelledPreviousAction = true });
            }

            // Mouse button released.
            if (!Input.GetMouseButton(0))
            {
                // Go back to multi piece state.
                stateMachine.ChangeStateByID("MultiPieceMode", new MultiPieceState.Data { tans = tans, boundingBox = boundingBox });
            }

            TangramInputController.instance.SetMultiSelectBoxLinePositionsByBoundingBox(boundingBox);
        }

        public override void Exit()
        {
            // Previews are hidden before any snap, so none remain after the pieces move.
            HideVisualizerTans();

            if (foundSnap)
            {
                SnapPieces();
                TangramPuzzleController.instance?.PlayPieceSnapSound();
            }

            if (TangramInputController.instance.multiSelectBox)
            {
                TangramInputController.instance.multiSelectBox.gameObject.SetActive(false);
            }

            TangramPuzzleController.instance?.RequestPuzzleSolveCheck();
        }

        /// <summary>
        /// Example: snap.tan at (0,0,0), offset (0.1,0,0), pieceRotation 90; another tan at (1,0,0)
        /// has its relative vector turned to (0,1,0) and ends at (0.1,1,0), so the group turns
        /// about the snapped tan and follows its shift.
        /// </summary>
        void SnapPieces()
        {            
            // Target local snap values.
            Vector3 targetLocalPosition = snap.tan.transform.position + snap.piecePositionOffset;
            Quaternion targetLocalRotation = Quaternion.AngleAxis(snap.pieceRotation, Vector3.forward);

            // Snap all tans relative to snap.tan.
            foreach (Tan tan in tans)
            {
                // Skip this tan.
                if (tan == snap.tan)
                {
                    continue;
                }

                // Distance relative to other piece.
                Vector3 relativeTansDist = targetLocalRotation * (tan.transform.position - snap.tan.transform.position);

                // Set position and rotation.
                tan.transform.position = targetLocalPosition + relativeTansDist;
                // Post-multiplying by a z-only rotation adds pieceRotation degrees to each tan's
                // own turn.
                tan.transform.rotation *= targetLocalRotation;
            }

            // Snap box relative to snap.tan.

            // Distance relative to other piece.
            Vector3 relativeBoxDist = targetLocalRotation * (boundingBox.center - snap.tan.transform.position);

            // Snap box.
            boundingBox.center = targetLocalPosition + relativeBoxDist;
            // The box turns about the snapped tan by the same angle, staying aligned with the
            // pieces.
            boundingBox.rotation = boundingBox.rotation * targetLocalRotation;

            // Snap tan.
            snap.tan.transform.position += snap.piecePositionOffset;
            // The snapped tan moves last because every relative vector above is measured from its
            // position before the offset; moving it first would shift the others' reference.
            snap.tan.transform.Rotate(0, 0, snap.pieceRotation);
        }

        /// <summary>
        /// Shows as previews the same poses SnapPieces would set, leaving the real transforms
        /// untouched.
        /// </summary>
        private void DisplayVisualTans()
        {
            // Set visual tan, only used for debugging purposes.
            snap.tan.DisplayVisualizerTan(snap.pieceRotation, snap.piecePositionOffset);

            foreach (Tan _tan in tans)
            {
                // Skip this tan.
                if (_tan == snap.tan)
                {
                    continue;
                }

                Quaternion targetRotation = Quaternion.AngleAxis(snap.pieceRotation, Vector3.forward);
                Vector3 targetLocalPosition = snap.tan.transform.position + snap.piecePositionOffset;

                // Distance relative to other piece.
                Vector3 relativeDist = targetRotation * (_tan.transform.position - snap.tan.transform.position);

                _tan.DisplayVisualizerTanRaw(targetLocalPosition + relativeDist, targetRotation * _tan.transform.rotation);
            }
        }

        private void HideVisualizerTans()
        {
            // Hides the preview on every selected tan, including ones that showed none.
            foreach (Tan tan in tans)
            {
                tan.HideVisualizerTan();
            }
        }
    }
}
