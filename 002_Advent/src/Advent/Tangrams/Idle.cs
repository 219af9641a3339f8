using UnityEngine;

namespace Advent.Tangrams
{
    /*
     * Article that goes in-depth about Finite State Machines in games and how to create one:
     * https://gamedevelopment.tutsplus.com/articles/finite-state-machines-theory-and-implementation--gamedev-11867
     */

    /// <summary>
    /// In this state the players isn't selecting anything, basic idle input handling goes here.
    /// </summary>
    public class Idle : TangramFSMState
    {
        public Idle(TangramFSM stateMachine)
           : base(stateMachine)
        { }

        public override string GetID => "IdleState";

        /// <summary>
        /// Called when this state is updated by the state machine
        /// </summary>
        public override void Update()
        {
            // Clicks over UI are ignored so buttons do not start a selection or grab a piece
            // underneath.
            if (TangramInputController.IsPointerOverUI())
            {
                return;
            }

            // Get mouse world position.
            if (!TangramInputController.instance.GetMouseWorldPosition(out Vector3 point))
            {
                return;
            }

            TangramPieceController pieceController = TangramInputController.instance.pieceController;

            // Mouse is down.
            if (Input.GetMouseButton(0))
            {
                // Point is over a tan.
                Tan tan = pieceController.GetTanAtPoint(point);
                // A press on a piece takes priority over starting a box selection.
                if (tan != null)
                {
                    // Move tan to top.
                    pieceController.MoveTanToTop(tan);

                    // Go to translate state.
                    stateMachine.ChangeStateByID("SinglePieceMode", new SinglePieceState.Data { tan = tan });
                    return;
                }

                // A press on empty space starts a box selection anchored at the press point.
                stateMachine.ChangeStateByID("BoxSelect", new BoxSelect.Data { initMousePoint = point });
            }
        }
    }
}
