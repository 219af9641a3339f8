// Stand-in for Unity's LineRenderer: keeps its points; nothing is drawn.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public bool loop;
        public bool useWorldSpace = true;
        public float startWidth = 1f, endWidth = 1f;
        public int positionCount
        {
            get => positions.Length;
            set { var p = new Vector3[value]; System.Array.Copy(positions, p, Mathf.Min(value, positions.Length)); positions = p; }
        }
        public void SetPositions(Vector3[] points) { for (int i = 0; i < Mathf.Min(points.Length, positions.Length); i++) positions[i] = points[i]; }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}
