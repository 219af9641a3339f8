/*
 * Each LateUpdate, moves this object between leftAdjustment and rightAdjustment, using the
 * player's movementT reshaped by an editable curve as the blend factor.
 */
using UnityEngine;

namespace SkiGame {
    public class CameraAdjust : MonoBehaviour {
        public AnimationCurve cameraAdjustmentCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        public Player player;

        public Vector3 leftAdjustment;
        public Vector3 rightAdjustment;
        
        private void LateUpdate() {
            var t = cameraAdjustmentCurve.Evaluate(player.movementT);
            transform.position = Vector3.Lerp(leftAdjustment, rightAdjustment, t);
        }
    }
}
