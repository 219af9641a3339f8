// Stand-in for Unity's GradientMode (UnityEngine): real math, no engine.
namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
        PerceptualBlend = 2,
    }
}
