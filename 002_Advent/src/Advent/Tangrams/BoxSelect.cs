using UnityEngine;

namespace Advent.Tangrams
{
    /*
     * Article that goes in-depth about Finite State Machines in games and how to create one:
     * https://gamedevelopment.tutsplus.com/articles/finite-state-machines-theory-and-implementation--gamedev-11867
     */

    /// <summary>
    /// In this state the player is selecting multiple pieces with the box selection tool.
    /// </summary>
    public class BoxSelect : TangramFSMState
    {
        /// <summary>
        /// Payload handed to Enter through Message; the state casts it directly, so callers must
        /// pass this struct and not null.
        /// </summary>
        public struct Data
        {
            public Vector3 initMousePoint;
        }

        public BoxSelect(TangramFSM stateMachine)
           : base(stateMachine)
        { }

        public override string GetID => "BoxSelect";

        public Vector3 initPoint;

        /// <summary>
        /// Called when this state is entered by the state machine
        /// </summary>
        public override void Enter()
        {
            // Unboxing cast; a null or differently typed Message throws here rather than entering
            // the state.
            var data = (Data)Message;

            initPoint = data.initMousePoint;

            // The overlay stays visible until Exit, which both hides it and zeroes its size.
            TangramInputController.instance.boxSelectImage.gameObject.SetActive(true);
        }

        public override void Update()
        {
            // Get mouse world position.
            TangramInputController.instance.GetMouseWorldPosition(out Vector3 point);

            // Drawn before the release check so the box still tracks the final mouse position on
            // the frame the button comes up.
            DrawBoxSelect(point);

            var pieceController = TangramInputController.instance.pieceController;

            // Logic for releasing mouse button.
            if (!Input.GetMouseButton(0))
            {
                // Gets tans inside box.
                var tans = pieceController.GetTansInsideBox(initPoint, point);

                // Selected multiple tans.
                if (tans.Length > 1)
                {
                    // Go to multi piece state.
                    stateMachine.ChangeStateByID("MultiPieceMode", new MultiPieceState.Data { tans = tans });
                    // Returning keeps the fall-through below from issuing a second state change in
                    // the same frame.
                    return;
                }

                // Selected one tan.
                if (tans.Length == 1)
                {
                    // Move selected tan to the top.
                    pieceController.MoveTanToTop(tans[0]);

                    // Go to single piece translation state.
                    stateMachine.ChangeStateByID("SinglePieceMode", new SinglePieceState.Data { tan = tans[0] });
                    return;
                }

                // Empty box, no pieces inside, also lands in idle.
                stateMachine.ChangeStateByID("IdleState", null);
            }
        }

        private void DrawBoxSelect(Vector3 point)
        {         
            // Vector from init to point.
            Vector3 diffVec = point - initPoint;

            // Line from initPoint to [point.x, initPoint.y, initPoint.z].
            Debug.DrawLine(initPoint, initPoint + new Vector3(diffVec.x, 0, 0), Color.white);

            // Line from initPoint to [initPoint.x, point.y, initPoint.z].
            Debug.DrawLine(initPoint, initPoint + new Vector3(0, diffVec.y, 0), Color.white);

            // Line from point to [initPoint.x, point.y, point.z]. 
            Debug.DrawLine(point, point + new Vector3(-diffVec.x, 0, 0), Color.white);

            // Line from point to [point.x, initPoint.y, point.z].
            Debug.DrawLine(point, point + new Vector3(0, -diffVec.y, 0), Color.white);

            // Create box select image.
            Canvas c = TangramInputController.instance.canvas;

            // World points go through the main camera to screen space, then into canvas-local
            // space, so the overlay lines up with the world-space drag.
            Vector2 ip = RectTransformUtility.WorldToScreenPoint(Camera.main, initPoint);
            Vector2 p = RectTransformUtility.WorldToScreenPoint(Camera.main, point);

            Vector2 initPoint2D;
            Vector2 point2D;

            // A null camera argument suits a screen-space overlay canvas; another canvas render
            // mode would need its camera here.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(c.transform as RectTransform, ip, null, out initPoint2D);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(c.transform as RectTransform, p, null, out point2D);

            // P1 is the top-left corner whatever the drag direction. For example, dragging from
            // (100, 20) to (40, 80) gives P1 = (40, 80) and P2 = (100, 20).
            Vector2 P1 = new Vector2(Mathf.Min(initPoint2D.x, point2D.x),
                                     Mathf.Max(initPoint2D.y, point2D.y));

            Vector2 P2 = new Vector2(Mathf.Max(initPoint2D.x, point2D.x),
                                     Mathf.Min(initPoint2D.y, point2D.y));

            TangramInputController.instance.boxSelectImage.rectTransform.anchoredPosition = P1;
            // Width and height are always non-negative because P1 holds the min x and max y; a
            // size of 60 by 60 in the example above.
            TangramInputController.instance.boxSelectImage.rectTransform.sizeDelta = new Vector2(P2.x - P1.x, P1.y - P2.y);
        }

        public override void Exit()
        {
            // Size is reset so the next activation does not flash last drag's rectangle for a
            // frame.
            TangramInputController.instance.boxSelectImage.rectTransform.sizeDelta = Vector2.zero;
            TangramInputController.instance.boxSelectImage.gameObject.SetActive(false);
        }
    }
}
