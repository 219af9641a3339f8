// Stand-in for Unity's MeshRenderer: a renderer that keeps its state; nothing is drawn.
namespace UnityEngine
{
    public class MeshRenderer : Renderer { }
}
