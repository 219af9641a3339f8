// Stand-in for Flash Tools' SwfClipController (FTRuntime): plays the SwfClip on its object with the frame loop, frame by
// frame at the clip's rate, starting over at the end and raising OnRewindPlayingEvent each time it does, until stopped.
using System;
using UnityEngine;

namespace FTRuntime
{
    public class SwfClipController : MonoBehaviour
    {
        public event Action<SwfClipController> OnRewindPlayingEvent;

        public bool isPlaying { get; private set; }

        public SwfClip clip => GetComponent<SwfClip>();

        float frameTime;

        public void Play(bool rewind)
        {
            if (rewind) Rewind();
            isPlaying = true;
        }

        public void Stop(bool rewind)
        {
            isPlaying = false;
            if (rewind) Rewind();
        }

        void Rewind()
        {
            frameTime = 0f;
            if (clip) clip.currentFrame = 0;
        }

        void Update()
        {
            var c = clip;
            if (!isPlaying || c == null) return;
            frameTime += Time.deltaTime * c.frameRate;
            while (isPlaying && frameTime >= 1f)
            {
                frameTime -= 1f;
                if (c.currentFrame + 1 < c.frameCount)
                {
                    c.currentFrame++;
                }
                else
                {
                    c.currentFrame = 0;
                    OnRewindPlayingEvent?.Invoke(this);
                }
            }
        }
    }
}
