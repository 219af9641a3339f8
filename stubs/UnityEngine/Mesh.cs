// Stand-in for Unity's Mesh: keeps its vertices, triangles and UVs; nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        readonly List<Vector3> m_Vertices = new List<Vector3>();
        readonly List<int> m_Triangles = new List<int>();
        readonly List<Vector2> m_UVs = new List<Vector2>();
        public Vector3[] vertices { get => m_Vertices.ToArray(); set { m_Vertices.Clear(); m_Vertices.AddRange(value); } }
        public int[] triangles => m_Triangles.ToArray();
        public void Clear() { m_Vertices.Clear(); m_Triangles.Clear(); m_UVs.Clear(); }
        public void SetVertices(List<Vector3> inVertices) { m_Vertices.Clear(); m_Vertices.AddRange(inVertices); }
        public void SetVertices(Vector3[] inVertices) { m_Vertices.Clear(); m_Vertices.AddRange(inVertices); }
        /// <summary>
        /// Ignores submesh and calculateBounds, unlike Unity, which sets only that submesh's
        /// indices.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh, bool calculateBounds = true) { m_Triangles.Clear(); m_Triangles.AddRange(inTriangles); }
        public void SetTriangles(int[] inTriangles, int submesh, bool calculateBounds = true) { m_Triangles.Clear(); m_Triangles.AddRange(inTriangles); }
        public void SetUVs(int channel, Vector2[] uvs) { m_UVs.Clear(); m_UVs.AddRange(uvs); }
        /// <summary>
        /// Empty, unlike Unity, which recomputes normals.
        /// </summary>
        public void RecalculateNormals() { }
    }
}
