using UnityEngine;

namespace SkiGame
{
    public class HelicopterPilotSpeechBubble : MonoBehaviour
    {
        public Animator animator;
        public Transform pilotHead;
        public Vector3 speechBubblePositionOffset;

        public void ShowSpeechBubbleAnimation()
        {
            animator.SetTrigger("Hit");
        }

        public void Update()
        {
            // The offset is added directly so it is applied in world units
            // regardless of the head's scale.
            animator.transform.position = pilotHead.position + speechBubblePositionOffset;
            // Rotation is reset each frame so the bubble stays upright while the pilot spins.
            animator.transform.rotation = Quaternion.identity;
        }
    }
}
