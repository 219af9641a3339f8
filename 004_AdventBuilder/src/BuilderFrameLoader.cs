/*
 * Shows a single frame from a list by hiding every frame, then activating the one at a one-based
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderFrameLoader : MonoBehaviour
    {
        [SerializeField] List<GameObject> frames = new();

        public virtual void LoadFrameWithIndex(int index)
        {
            DisableAllFrames();
            EnableFrameWithIndex(index);
        }

        protected void DisableAllFrames()
        {
            foreach (GameObject frame in frames)
            {
                if (frame)
                {
                    frame.SetActive(false);
                }
            }
        }

        protected void EnableFrameWithIndex(int index)
        {
            // One-based: index 1 activates frames[0], while index 0 or one beyond Count throws
            // ArgumentOutOfRangeException.
            frames[index - 1].SetActive(true);
        }
    }
}
