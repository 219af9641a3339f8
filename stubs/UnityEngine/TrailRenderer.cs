// Stand-in for Unity's TrailRenderer: Clear() forgets the trail; nothing is drawn.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }
}
