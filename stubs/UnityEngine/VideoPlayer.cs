// Stand-in for Unity's VideoPlayer (UnityEngine.Video): nothing is decoded; it keeps the frame position, the frame count
// and the length of its clip.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public long frame { get; set; }
        public ulong frameCount { get; set; }
        public double length { get; set; }
    }
}
