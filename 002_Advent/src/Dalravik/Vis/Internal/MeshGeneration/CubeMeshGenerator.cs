using System.Collections.Generic;
using UnityEngine;

namespace Dalravik.Vis.Internal.MeshGeneration
{
    /// <summary>
    /// Generates a unit cube mesh made of five faces (the bottom face is left open).
    /// </summary>
    public static class CubeMeshGenerator
    {

        private static Mesh cachedMesh;

        /// <summary>
        /// Retrieves the cube mesh. It will be generated the first time this method is called.
        /// </summary>
        public static Mesh GetMesh()
        {
            // Unity's == also reports a destroyed mesh as null, so it is rebuilt then. Every
            // caller shares this one instance, so editing it changes them all.
            if (cachedMesh == null) cachedMesh = GenerateQuadMesh();
            return cachedMesh;
        }

        /// <summary>
        /// Generates the cube mesh out of quad faces.
        /// </summary>
        private static Mesh GenerateQuadMesh()
        {
            Mesh m = new Mesh();

            // Create all vertex data and indices
            {
                var vertices = new List<Vector3>();
                var triangles = new List<int>();

                // The face lies axisA/2 out from centre and spans axisB by axisC. The order of
                // axisB and axisC sets the winding, and each call below picks it so the face
                // points along axisA.
                void CreateFace(Vector3 centre, Vector3 axisA, Vector3 axisB, Vector3 axisC)
                {
                    // Face is defined by an origin, and three axis directions
                    // Create a quad, two triangles at a time
                    Vector3 v0 = centre + axisA / 2 + (axisB + axisC) / 2;
                    Vector3 v1 = v0 + -axisB;
                    Vector3 v2 = v1 + -axisC;
                    Vector3 v3 = v2 + axisB;

                    // Add the vertex positions
                    int i = vertices.Count;
                    // Each triangle gets its own vertices, six per face and 30 in all, so
                    // RecalculateNormals gives flat faces with sharp edges. For example, the left
                    // face starts at (-0.5, 0.5, 0.5).
                    vertices.Add(v0);
                    vertices.Add(v1);
                    vertices.Add(v2);

                    // Add indices for a triangle
                    triangles.Add(i + 0);
                    triangles.Add(i + 1);
                    triangles.Add(i + 2);

                    // Add the second set of vertex positions and triangle indices for the second triangle in the quad
                    vertices.Add(v2);
                    vertices.Add(v3);
                    vertices.Add(v0);

                    triangles.Add(i + 3);
                    triangles.Add(i + 4);
                    triangles.Add(i + 5);
                }

                Vector3 origin = Vector3.zero;

                CreateFace(origin, Vector3.left, Vector3.forward, Vector3.up);
                CreateFace(origin, Vector3.right, -Vector3.forward, Vector3.up);
                CreateFace(origin, Vector3.forward, Vector3.right, Vector3.up);
                CreateFace(origin, -Vector3.forward, -Vector3.right, Vector3.up);
                CreateFace(origin, Vector3.up, Vector3.forward, Vector3.right);

                // Set everything up, and create the mesh
                m.SetVertices(vertices);
                m.SetTriangles(triangles, 0, true);
            }

            m.RecalculateNormals();
            return m;
        }

    }
}
