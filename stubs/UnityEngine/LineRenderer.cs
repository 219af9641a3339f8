// Stand-in for Unity's LineRenderer: a renderer that keeps its state; nothing is drawn.
namespace UnityEngine
{
    public class LineRenderer : Renderer { }
}
