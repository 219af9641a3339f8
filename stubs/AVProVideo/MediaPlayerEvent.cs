// Stand-in for AVPro Video's MediaPlayerEvent and ErrorCode (RenderHeads.Media.AVProVideo): the player's event and its kinds.
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None = 0, LoadFailed = 100, DecodeFailed = 200 }

    [System.Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error, SubtitleChange,
            Stalled, Unstalled, ResolutionChanged, StartedSeeking, FinishedSeeking, StartedBuffering, FinishedBuffering
        }
    }
}
