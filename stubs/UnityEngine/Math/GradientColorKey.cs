// Stand-in for Unity's GradientColorKey (UnityEngine): real math, no engine.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
}
