/*
 * Data a level prefab carries: where the player starts, and the time limit for three stars.
 */
using UnityEngine;

namespace OtterGame {
    public class Level : MonoBehaviour
    {
        public Transform startPoint;
        public float timeLimit;
    }
}
