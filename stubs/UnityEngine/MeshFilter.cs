// Stand-in for Unity's MeshFilter: holds the mesh it would hand to the renderer.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
