// Stand-in for Unity's AnimationClip: a named clip asset with its length; nothing is played. No curves are kept, so
// the length is set directly.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }
}
