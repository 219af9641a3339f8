// Stand-in for Unity's GradientAlphaKey (UnityEngine): real math, no engine.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }
}
