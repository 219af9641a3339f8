// Stand-in for Unity's RenderTextureFormat: the pixel format named when a render texture is made; nothing is rendered.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 }
}
