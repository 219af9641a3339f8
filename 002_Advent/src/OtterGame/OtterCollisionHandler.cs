/*
 * Routes the otter's contacts to IOtterCollidable objects: solid collisions always call
 * OnOtterHit, and triggers call it for every type except obstacles. Obstacle triggers occur while
 * Santa hat mode makes obstacles triggers. They are only tracked in a set, whose size GameManager
 * polls before ending hat mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OtterGame
{
    [RequireComponent(typeof(Collider))]
    public class OtterCollisionHandler : MonoBehaviour
    {
        /// <summary>
        /// Keyed by entity id, so re-entering the same obstacle does not count it twice;
        /// GameManager clears it when hat mode is reset.
        /// </summary>
        HashSet<int> triggeredObstacles = new HashSet<int>();
        public int CurrentTriggeredObstacles => triggeredObstacles.Count;

        public void ResetTriggeredObstacles() { 
            triggeredObstacles.Clear();
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.TryGetComponent(out IOtterCollidable collidable))
            {
                switch (collidable.ColliderType) { 
                    case ColliderType.Obstacle:
                        triggeredObstacles.Add(other.gameObject.GetEntityId());
                        break;
                    default:
                        HandleCollision(collidable);
                        break;
                    }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.TryGetComponent<IOtterCollidable>(out var collidable))
            {
                HandleCollision(collidable);
            }
        }

        void OnTriggerExit(Collider other) {
            if (other.gameObject.TryGetComponent(out IOtterCollidable collidable)) {
                switch (collidable.ColliderType)
                {
                    case ColliderType.Obstacle:
                        // Leaving an obstacle removes its id; removing an id that is not in the
                        // set changes nothing.
                        triggeredObstacles.Remove(other.gameObject.GetEntityId());
                        break;
                }
            }
        }

        private void HandleCollision(IOtterCollidable collidable)
        {
            collidable.OnOtterHit(gameObject);
        }
    }
}
