// Stand-in for Unity's RenderTextureFormat and RenderTextureReadWrite: the formats asked of a temporary render texture.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
}
