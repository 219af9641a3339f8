// Stand-in for Unity's Graphics: Blit copies a texture's pixels into a render texture (no shaders run).
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source is Texture2D t && dest != null) dest.CopyFrom(t);
        }
    }
}
