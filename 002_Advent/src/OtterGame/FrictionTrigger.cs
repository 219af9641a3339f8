/*
 * Raises a rigidbody's linear and angular damping when it enters this trigger; on exit, only an
 * object with DragAndShoot has its defaults restored through ResetRigidbodyDrag.
 */
using UnityEngine;

namespace OtterGame
{
    public class FrictionTrigger : MonoBehaviour
    {
        [Header("Friction Settings")]
        public float increasedDrag = 5f;
        public float increasedAngularDrag = 2f; // Optional for spinning

        private void OnTriggerEnter(Collider other)
        {
            Rigidbody rb = other.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.linearDamping = increasedDrag;
                rb.angularDamping = increasedAngularDrag;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Other rigidbodies keep the raised damping after leaving.
            DragAndShoot dragAndShoot = other.GetComponent<DragAndShoot>();
            if (dragAndShoot != null)
            {
                dragAndShoot.ResetRigidbodyDrag();
            }
        }
    }
}
