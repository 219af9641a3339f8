/*
 * When hit, this obstacle plays the hole sound through the base class, freezes the otter's input
 * and motion, and shows a floating visual. After delayDurationToMovePlayer seconds it hides the
 * visual and sends the player back to the level start.
 */
using UnityEngine;

namespace OtterGame
{
    public class Hole : Obstacle
    {
        public GameObject otterFloatingVisual;

        public float delayDurationToMovePlayer = 1.5f;

        public override void OnOtterHit(GameObject otter)
        {
            base.OnOtterHit(otter);

            GameManager.Instance.DisableOtterDragController();
            GameManager.Instance.ZeroOutOtterRigidbody();
            PlayerFloatingAnimation();

            // Invoke finds ResetPlayerPosition by name, so renaming that method breaks the delay
            // without a compile error.
            Invoke("ResetPlayerPosition", delayDurationToMovePlayer);
        }

        private void PlayerFloatingAnimation()
        {
            otterFloatingVisual.SetActive(false);
            otterFloatingVisual.SetActive(true);
        }

        private void ResetPlayerPosition()
        {
            otterFloatingVisual.SetActive(false);
            GameManager.Instance.ResetPlayerAfterFallingInHole();
            SoundManager.Instance.PlayGetOutOfHole();
        }
    }
}
