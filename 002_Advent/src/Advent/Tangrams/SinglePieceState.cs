using UnityEngine;

namespace Advent.Tangrams
{
    /*
     * Article that goes in-depth about Finite State Machines in games and how to create one:
     * https://gamedevelopment.tutsplus.com/articles/finite-state-machines-theory-and-implementation--gamedev-11867
     */

    /// <summary>
    /// This state is for single piece translation of a certain tan.
    /// </summary>
    public class SinglePieceState : TangramFSMState
    {
        /// <summary>
        /// cancelledPreviousAction makes the state ignore a mouse button still held after Escape or
        /// a flip.
        /// </summary>
        public struct Data
        {
            public Tan tan;
            public bool cancelledPreviousAction;
        }

        public SinglePieceState(TangramFSM stateMachine)
           : base(stateMachine)
        { }

        public override string GetID => "SinglePieceMode";

        private Tan tan;
        /// <summary>
        /// Kept across entries so a click before leaving and one after returning can count as a
        /// double click.
        /// </summary>
        private TangramDoubleClickHelper dblClickHelper = new TangramDoubleClickHelper();

        // Should wait until mouse button is up to avoid moving pieces when exiting the current state.
        private bool waitUntilMouseUp;

        /// <summary>
        /// Called when this state is entered by the state machine
        /// </summary>
        public override void Enter()
        {
            var data = (Data)Message;

            tan = data.tan;

            waitUntilMouseUp = data.cancelledPreviousAction;

            tan.enableOutline = true;
        }

        public override void Update()
        {
            if (TangramInputController.IsPointerOverUI())
            {
                return;
            }

            // Get mouse position in world space.
            if (!TangramInputController.instance.GetMouseWorldPosition(out Vector3 mousePoint))
            {
                return;
            }

            var pieceController = TangramInputController.instance.pieceController;

            // The rotation handle counts as hovered within 0.25 world units.
            bool hovering = Vector3.Distance(tan.GetHandlePosition(), mousePoint) < 0.25f;
            
            tan.DrawRotationHandle(hovering ? Color.white : Color.black);

            if (waitUntilMouseUp)
            {
                if (Input.GetMouseButton(0))
                {
                    return;
                }

                waitUntilMouseUp = false;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Go back to idle when pressing escape.
                stateMachine.ChangeStateByID("IdleState");
                return;
            }

            // Being over the piece takes priority over the handle when the two overlap.
            if (Input.GetMouseButton(0))
            {
                // Mouse press over this piece.
                if (pieceController.GetTanAtPoint(mousePoint) == tan)
                {
                    // Got a double click.
                    if (dblClickHelper.RegisterClick(tan, Time.unscaledTime))
                    {
                        // The piece is raised and the puzzle marked dirty before the flip, so the
                        // solve check sees the new state.
                        pieceController.MoveTanToTop(tan);
                        TangramPuzzleController.instance?.MarkPuzzleDirty();
                        tan.Flip();
                        TangramPuzzleController.instance?.RequestPuzzleSolveCheck();
                        // Stops the held second click from turning straight into a drag of the
                        // flipped piece.
                        waitUntilMouseUp = true;
                        return;
                    }

                    stateMachine.ChangeStateByID("SinglePieceTranslate", new SinglePieceTranslate.Data { tan = tan, initMousePoint = mousePoint });
                }
                // Mouse hovering over rotation handle.
                else if (hovering)
                {
                    stateMachine.ChangeStateByID("SinglePieceRotation", new SinglePieceRotation.Data { tan = tan, initMousePoint = mousePoint });
                }
                else
                {
                    stateMachine.ChangeStateByID("IdleState");
                }
            }
        }

        public override void Exit()
        {
            tan.enableOutline = false;
        }
    }
}
