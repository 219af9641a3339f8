// Stand-in for Flash Tools' SwfClip (FTRuntime): a clip converted from a Flash animation. Nothing is drawn; it keeps its
// tint and its length in frames, which its SwfClipController plays through.
using UnityEngine;

namespace FTRuntime
{
    public class SwfClip : MonoBehaviour
    {
        public Color tint = Color.white;
        /// <summary>Stand-in only: the clip's length, as the converted asset would give it.</summary>
        public int frameCount = 24;
        public float frameRate = 24f;
        public int currentFrame;
    }
}
