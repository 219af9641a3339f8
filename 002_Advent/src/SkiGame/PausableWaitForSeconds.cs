/*
 * Acts as a coroutine wait that counts down only on frames when SkiGameController is not paused,
 * yielding once per frame until the remaining time reaches zero.
 */
using UnityEngine;
using System.Collections;

namespace SkiGame
{
    /// <summary>
    /// Pausable version of WaitForSeconds.
    /// </summary>
    public class PausableWaitForSeconds
    {
        public static IEnumerator Wait(float time)
        {
            float timer = time;

            while (true)
            {
                if (!SkiGameController.instance.isPaused)
                    timer -= Time.deltaTime;

                // A time of zero or less ends at once without yielding a frame.
                if (timer <= 0)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
