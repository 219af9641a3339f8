// Stand-in for Unity's SpriteMask: keeps the sprite that would mask renderers set to VisibleInsideMask; nothing is drawn.
namespace UnityEngine
{
    public class SpriteMask : Renderer
    {
        public Sprite sprite;
    }
}
