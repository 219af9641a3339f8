// Stand-in for Unity's Mesh: its vertices; nothing is uploaded or drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }
}
