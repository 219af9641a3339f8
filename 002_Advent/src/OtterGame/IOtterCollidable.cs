using UnityEngine;

namespace OtterGame
{
    /// <summary>
    /// Anything the otter can hit; OtterCollisionHandler finds it on the touched object.
    /// </summary>
    public interface IOtterCollidable
    {
        ColliderType ColliderType { get; }
        void OnOtterHit(GameObject otter);
    }
}
