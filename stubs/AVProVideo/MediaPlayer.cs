// Stand-in for AVPro Video's MediaPlayer (RenderHeads.Media.AVProVideo): nothing is decoded or shown. It records the media
// and subtitles it is asked to open; an opened media is ready on the next frame (MetaDataReady, ReadyToPlay,
// FirstFrameReady), Play raises Started, and the media reports FinishedPlaying once its duration has played.
using System.Collections.Generic;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        /// <summary>Stand-in only: how long every media lasts, in seconds.</summary>
        public float standInDurationSeconds = 10f;

        [SerializeField] private MediaPlayerEvent _events = new MediaPlayerEvent();
        public MediaPlayerEvent Events => _events ?? (_events = new MediaPlayerEvent());

        /// <summary>Stand-in only: every media path opened, in order.</summary>
        public readonly List<string> OpenedPaths = new List<string>();
        /// <summary>Stand-in only: the subtitle file enabled for the current media, or null.</summary>
        public string SubtitlesPath { get; private set; }

        public MediaPath MediaPath { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsReady { get; private set; }
        public double CurrentTime { get; private set; }

        bool autoPlayWhenReady;
        bool readyPending;

        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            MediaPath = path;
            OpenedPaths.Add(path.Path);
            SubtitlesPath = null;
            IsPlaying = false;
            IsReady = false;
            CurrentTime = 0;
            autoPlayWhenReady = autoPlay;
            readyPending = true;
            return !string.IsNullOrEmpty(path.Path);
        }

        public bool EnableSubtitles(MediaPath path)
        {
            SubtitlesPath = path.Path;
            return !string.IsNullOrEmpty(path.Path);
        }

        public void Play()
        {
            if (MediaPath == null || IsPlaying) return;
            if (!IsReady) { autoPlayWhenReady = true; return; }
            if (CurrentTime >= standInDurationSeconds) CurrentTime = 0;
            IsPlaying = true;
            Raise(MediaPlayerEvent.EventType.Started);
        }

        public void Pause() => IsPlaying = false;

        void Update()
        {
            if (readyPending)
            {
                readyPending = false;
                IsReady = true;
                Raise(MediaPlayerEvent.EventType.MetaDataReady);
                Raise(MediaPlayerEvent.EventType.ReadyToPlay);
                Raise(MediaPlayerEvent.EventType.FirstFrameReady);
                if (autoPlayWhenReady) Play();
                return;
            }
            if (!IsPlaying) return;
            CurrentTime += Time.deltaTime;
            if (CurrentTime >= standInDurationSeconds)
            {
                CurrentTime = standInDurationSeconds;
                IsPlaying = false;
                Raise(MediaPlayerEvent.EventType.FinishedPlaying);
            }
        }

        void Raise(MediaPlayerEvent.EventType type) => Events.Invoke(this, type, ErrorCode.None);
    }
}
