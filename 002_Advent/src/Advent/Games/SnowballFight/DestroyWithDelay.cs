/*
 * Schedules its own GameObject for destruction `delay` seconds after the component wakes.
 */
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    public class DestroyWithDelay : MonoBehaviour
    {
        [SerializeField] private float delay = 1;

        private void Awake()
        {
            Destroy(gameObject, delay);
        }
    }
}
