using UnityEngine;

namespace Advent.Tangrams
{
    /*
     * Article that goes in-depth about Finite State Machines in games and how to create one:
     * https://gamedevelopment.tutsplus.com/articles/finite-state-machines-theory-and-implementation--gamedev-11867
     */

    /// <summary>
    /// This state handles the rotation of a single tangram piece.
    /// </summary>
    public class SinglePieceRotation : TangramFSMState
    {
        /// <summary>
        /// Rotation pivots on the piece's own position, and the drag starts at initMousePoint.
        /// </summary>
        public struct Data
        {
            public Tan tan;
            public Vector3 initMousePoint;
        }

        public SinglePieceRotation(TangramFSM stateMachine) : base(stateMachine)
        { }

        public override string GetID => "SinglePieceRotation";

        private Tan tan;

        private Vector3 lastMousePoint;

        private Quaternion initRotation;

        /// <summary>
        /// Snap step in degrees used when LeftShift is not held.
        /// </summary>
        private float rotationTanSnapAngle = 5.0f;
        private Quaternion rotationTan;

        /// <summary>
        /// Called when this state is entered by the state machine
        /// </summary>
        public override void Enter()
        {
            var data = (Data)Message;

            tan = data.tan;
            lastMousePoint = data.initMousePoint;

            // rotationTan starts from the current rotation and builds up from it; initRotation is
            // kept for Escape.
            initRotation = rotationTan = tan.transform.rotation;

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

            // Draw rotation handle.
            tan.DrawRotationHandle(Color.white);

            // The angle is taken between the previous and current mouse positions, so
            // lastMousePoint must be updated right after.
            RotateTan(lastMousePoint, mousePoint);

            lastMousePoint = mousePoint;

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Only rotation is restored; this state never changes position.
                tan.transform.rotation = initRotation;

                stateMachine.ChangeStateByID("SinglePieceMode", new SinglePieceState.Data { tan = tan, cancelledPreviousAction = true });
            }

            // Mouse button released.
            if (!Input.GetMouseButton(0))
            {
                stateMachine.ChangeStateByID("SinglePieceMode", new SinglePieceState.Data { tan = tan });
            }
        }

        public override void Exit()
        {
            tan.enableOutline = false;

            TangramPuzzleController.instance?.RequestPuzzleSolveCheck();
        }

        private void RotateTan(Vector3 lastPoint, Vector3 mousePoint)
        {
            // Calculate angle.
            float angle = Vector3.SignedAngle(lastPoint - tan.transform.position, mousePoint - tan.transform.position, Vector3.forward);

            // Calculate quaternion rotation.
            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);

            // Accumulate rotations in case this function gets skipped in a certain frame.
            rotationTan = rotationTan * rotation;

            bool shouldSnapTan = !Input.GetKey(KeyCode.LeftShift);

            // Snap tan.
            Quaternion rotationToUseTan = rotationTan;

            if (shouldSnapTan)
            {
                float eulerZ = rotationTan.eulerAngles.z;
                // Snapping uses the absolute rotation, so a piece that starts at 3 degrees ends on
                // 0 or 5, not on 3 plus a multiple of 5.
                eulerZ = Mathf.Round(eulerZ / rotationTanSnapAngle) * rotationTanSnapAngle;

                rotationToUseTan = Quaternion.Euler(0, 0, eulerZ);
            }

            // Apply rotation.
            tan.transform.rotation = rotationToUseTan;
        }
    }
}
