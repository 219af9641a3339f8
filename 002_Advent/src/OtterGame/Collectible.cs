/*
 * Handles pickup by the otter: the first hit fires the onCollect event and reports this object to
 * the game manager.
 */
using UnityEngine;
using UnityEngine.Events;

namespace OtterGame
{
    public class Collectible : MonoBehaviour, IOtterCollidable
    {
        public CollectibleType type;
        public UnityEvent onCollect;
        
        public ColliderType ColliderType => ColliderType.Collectible;
        private bool collected;

        void Start()
        {

        }

        void OnDisable()
        {
        }

        public void OnOtterHit(GameObject otter)
        {
                // The flag turns repeated hits into no-ops, so each collectible is counted once.
                if (collected) return;
                collected = true;
                onCollect.Invoke();
                GameManager.Instance.Collect(this);
        }
    }
}
