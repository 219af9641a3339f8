using UnityEngine;

namespace Dalravik.Vis.Internal.MeshGeneration
{
    /// <summary>
    /// Builds a unit quad mesh centred on the origin, with UV coordinates.
    /// </summary>
    public static class QuadMeshGenerator
    {

        static Mesh cachedMesh;

        /// <summary>
        /// Retrieves the quad mesh. It will be generated the first time this method is called.
        /// </summary>
        public static Mesh GetMesh()
        {
            if (cachedMesh == null) cachedMesh = GenerateQuadMesh();
            return cachedMesh;
        }

        /// <summary>
        /// Generates a mesh of four vertex points, to form a quad.
        /// </summary>
        private static Mesh GenerateQuadMesh()
        {
            Mesh m = new Mesh();

            // Four shared vertices are enough because the quad is flat.
            Vector3[] vertices = new Vector3[]
            {
            new Vector3(-0.5f, 0.5f), // top left (0)
            new Vector3(0.5f, 0.5f), // top right (1)
            new Vector3(-0.5f, -0.5f), // bottom left (2)
            new Vector3(0.5f, -0.5f) // bottom right (3)
            };

            // Both triangles run clockwise when seen from negative z, so the quad faces a camera
            // looking along +z and is culled from behind.
            int[] triangles = new int[]
            {
            // up left triangle
            0,
            1,
            2,
            // down right triangle
            2,
            1,
            3
            };

            // (0,0) sits at the bottom-left vertex, so the texture appears upright and fills the
            // quad exactly once.
            Vector2[] UVs = new Vector2[]
            {
            // UV coordinates in the same order as the vertices
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(0, 0),
            new Vector2(1, 0)
            };

            // set vertices and triangles
            m.SetVertices(vertices);
            m.SetTriangles(triangles, 0, true);

            m.SetUVs(0, UVs);
            return m;
        }
    }
}
