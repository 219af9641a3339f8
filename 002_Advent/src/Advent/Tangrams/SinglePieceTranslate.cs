using System.Collections.Generic;

using UnityEngine;

namespace Advent.Tangrams
{
    /*
     * Article that goes in-depth about Finite State Machines in games and how to create one:
     * https://gamedevelopment.tutsplus.com/articles/finite-state-machines-theory-and-implementation--gamedev-11867
     */

    /// <summary>
    /// This state handles the translation of a single tan.
    /// </summary>
    public class SinglePieceTranslate : TangramFSMState
    {
        public struct Data
        { 
            public Tan tan;
            public Vector3 initMousePoint;
        }

        public override string GetID => "SinglePieceTranslate";

        public SinglePieceTranslate(TangramFSM stateMachine) 
            : base(stateMachine)
        { }

        private Tan tan;
        private Vector3 initMousePoint;
        private Vector3 initPosition;
        /// <summary>
        /// One-element list so the list-based bounds and snap helpers can take a single piece.
        /// </summary>
        private List<Tan> tanAsList = new List<Tan>();
        private bool foundSnap = false;
        private TangramSnapHelper.Snap snap;
        
        /// <summary>
        /// Called when this state is entered by the state machine
        /// </summary>
        public override void Enter()
        {
            var data = (Data)Message;

            tan = data.tan;

            // Contains the tan as a list, faster than re-instancing this list every frame.
            tanAsList.Clear();
            tanAsList.Add(tan);

            initPosition = tan.transform.position;
            initMousePoint = data.initMousePoint;

            foundSnap = false;
            snap = new TangramSnapHelper.Snap();

            tan.enableOutline = true;

            TangramPuzzleController.instance?.MarkPuzzleDirty();
        }

        public override void Update()
        {
            // Get mouse position in world space.
            if (!TangramInputController.instance.GetMouseWorldPosition(out Vector3 mousePoint))
            {
                return;
            }

            var pieceController = TangramInputController.instance.pieceController;

            // Move piece.
            tan.transform.position = initPosition + (mousePoint - initMousePoint);

            // Stop pieces from leaving the play area bounds.
            BoundingBox containingBox = TangramUtils.GetBoundingBoxContainingTans(tanAsList);
            // Correction is added after moving, so a drag past the edge leaves the piece held
            // against the play area boundary.
            tan.transform.position += TangramUtils.GetScreenBoundsCorrection(containingBox, TangramInputController.instance.GetPlayAreaWorldBounds());

            // Snap nearest tans to edge.
            foundSnap = false;
            if (!Input.GetKey(KeyCode.LeftShift))
            {
                foundSnap = pieceController.snapHelper.SnapTansToEdge(tanAsList, out snap);
            }

            // Found snap for this piece.
            if (foundSnap)
            {
                // Set visual tan, only used for debugging purposes.
                tan.DisplayVisualizerTan(snap.pieceRotation, snap.piecePositionOffset);
            }
            // Didn't find a snap.
            else
            {
                tan.HideVisualizerTan();
            }

            // Escape pressed.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                tan.transform.position = initPosition;
                // Cleared so Exit does not snap the piece away from its restored position.
                foundSnap = false;

                // Go to single piece state, but cancel past action.
                stateMachine.ChangeStateByID("SinglePieceMode", new SinglePieceState.Data { tan = tan, cancelledPreviousAction = true });
            }

            // Mouse button released.
            if (!Input.GetMouseButton(0))
            {
                // Go back to single piece state.
                stateMachine.ChangeStateByID("SinglePieceMode", new SinglePieceState.Data { tan = tan });
            }
        }

        public override void Exit()
        {
            tan.HideVisualizerTan();

            // The snap is applied once, on leaving, using the last frame's result.
            if (foundSnap)
            {
                SnapPiece();
                TangramPuzzleController.instance?.PlayPieceSnapSound();
            }

            tan.enableOutline = false;

            TangramPuzzleController.instance?.RequestPuzzleSolveCheck();
        }

        private void SnapPiece()
        {
            // Snap tan.
            tan.transform.position += snap.piecePositionOffset;
            // Rotated in place about Z after moving, matching the offset and angle shown in the
            // preview.
            tan.transform.Rotate(0, 0, snap.pieceRotation);
        }
    }
}
