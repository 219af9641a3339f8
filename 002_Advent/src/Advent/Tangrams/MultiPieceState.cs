using System.Collections.Generic;

using UnityEngine;

namespace Advent.Tangrams
{
    /*
     * Article that goes in-depth about Finite State Machines in games and how to create one:
     * https://gamedevelopment.tutsplus.com/articles/finite-state-machines-theory-and-implementation--gamedev-11867
     */

    /// <summary>
    /// This state handles multiple pieces which are selected.
    /// </summary>
    public class MultiPieceState : TangramFSMState
    {
        /// <summary>
        /// Passing cancelledPreviousAction = true makes the state ignore a mouse button still held
        /// from the cancelled drag.
        /// </summary>
        public struct Data
        { 
            public IList<Tan> tans;
            public BoundingBox boundingBox;
            public bool cancelledPreviousAction;
        }

        public override string GetID => "MultiPieceMode";

        private List<Tan> tans = new List<Tan>();
        private BoundingBox boundingBox;

        // Should wait until mouse button is up to avoid moving pieces when exiting the current state.
        private bool waitUntilMouseUp;

        public MultiPieceState(TangramFSM stateMachine)
          : base(stateMachine)
        { }

        /// <summary>
        /// Called when this state is entered by the state machine
        /// </summary>
        public override void Enter()
        {
            var data = (Data)Message;

            tans.Clear();
            // Held in this state's own list; the same list is passed on to the translate and
            // rotate states.
            tans.AddRange(data.tans);

            // Multi select bounding box.
            if (data.boundingBox != null)
            {
                // An incoming box is reused so its rotation from earlier rotations is kept; only a
                // new selection builds an axis-aligned box.
                boundingBox = data.boundingBox;
            }
            else
            {
                boundingBox = TangramUtils.GetBoundingBoxContainingTans(tans);
            }

            waitUntilMouseUp = data.cancelledPreviousAction;

            if (TangramInputController.instance.multiSelectBox)
            {
                TangramInputController.instance.multiSelectBox.gameObject.SetActive(true);
            }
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

            // The handle counts as hovered within 0.25 world units, the same size as its drawn
            // debug box.
            bool hovering = Vector3.Distance(GetHandlePosition(), mousePoint) < 0.25f;

            DrawBoundingBoxWithHandle(hovering ? Color.white : Color.black);

            // Drawing still runs while waiting, so the box stays visible after an Escape cancel.
            if (waitUntilMouseUp)
            {
                if (Input.GetMouseButton(0))
                {
                    return;
                }

                waitUntilMouseUp = false;
            }

            var pieceController = TangramInputController.instance.pieceController;

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Go back to idle when pressing escape.
                stateMachine.ChangeStateByID("IdleState");
                return;
            }

            // Mouse button pressed.
            if (Input.GetMouseButton(0))
            {
                // Check if we are pressing on a tan contained in the list or if we'll rotate.
                Tan tan = pieceController.GetTanAtPoint(mousePoint);

                // Translation.
                if (tans.Contains(tan))
                {
                    // Go to MultiPieceTranslation state.
                    stateMachine.ChangeStateByID("MultiTranslate", new MultiPieceTranslate.Data { tans = this.tans, initMousePoint = mousePoint, boundingBox = boundingBox });
                    return;
                }
                // Rotation.
                else if (hovering)
                {
                    // Go to MultiPieceRotate state.
                    stateMachine.ChangeStateByID("MultiRotate", new MultiPieceRotate.Data { tans = this.tans, initMousePoint = mousePoint, boundingBox = boundingBox });
                    return;
                }
                else
                {
                    // Pressing outside both the pieces and the handle drops the selection.
                    stateMachine.ChangeStateByID("IdleState");
                }
            }
        }

        public override void Exit()
        {
            if (TangramInputController.instance.multiSelectBox)
            {
                TangramInputController.instance.multiSelectBox.gameObject.SetActive(false);
            }
        }

        private void DrawBoundingBoxWithHandle(Color color)
        {
            boundingBox.GetCorners(out Vector3 topL, out Vector3 topR, out Vector3 botL, out Vector3 botR);

            Debug.DrawLine(topL, topR, color);
            Debug.DrawLine(botL, botR, color);

            Debug.DrawLine(topL, botL, color);
            Debug.DrawLine(topR, botR, color);

            Vector3 handlePosition = GetHandlePosition();
            Debug.DrawLine(Vector3.Lerp(topL, topR, 0.5f), handlePosition, color);
            TangramUtils.DrawDebugBox(handlePosition, 0.25f, color);

            TangramInputController.instance.SetMultiSelectBoxLinePositionsByBoundingBox(boundingBox, handlePosition);
        }

        private Vector3 GetHandlePosition()
        {
            // The handle sits above the box's top edge along its rotated up axis: with a box
            // height of 2, that is 1.5 units from the center.
            return boundingBox.center + boundingBox.rotation * (Vector3.up * ((boundingBox.size.y * 0.5f) + 0.5f));
        }
    }
}
