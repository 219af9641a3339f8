using Dalravik.Vis.Internal.Triangulation;
using UnityEngine;

namespace Dalravik.Vis.Internal.MeshGeneration
{
    /// <summary>
    /// Fills a mesh with a polygon defined by a series of points
    /// </summary>
    public static class PolygonMeshGenerator
    {
        /// <summary>
        /// Triangulates the polygon outlined by the given points and writes the result into the mesh.
        /// </summary>
        /// <param name="mesh">Mesh to write into</param>
        /// <param name="points">List of points outlining the polygon.</param>
        public static void GeneratePolygonMesh(Mesh mesh, Vector2[] points)
        {
            // Clearing first drops the old triangles, so the new vertex list may be shorter than
            // the indices those triangles referenced.
            mesh.Clear();

            // 1. Triangulate the points
            var (positions, indices) = Triangulator.Triangulate(points);

            // Pass the positions to the 3 dimensional positional array
            // 2. Pass off the points to the mesh
            mesh.SetVertices(To3DArray(positions));
            // Passing true recalculates the bounds from the new vertices.
            mesh.SetTriangles(indices, 0, true);

            return;
        }

        /// <summary>
        /// Converts an array of 2D points into an array of 3D points.
        /// </summary>
        /// <param name="array2D">2D points to be used</param>
        /// <returns>3D points</returns>
        private static Vector3[] To3DArray(Vector2[] array2D, float z = 0f)
        {
            var vector3Array = new Vector3[array2D.Length];

            // Looping through each element of the 2D array and assigning it in 3d space
            for (int x = 0; x < vector3Array.Length; x++) {
                // Every point lands in the z = 0 plane by default, so the polygon faces along the
                // z axis. For example, (2, 3) becomes (2, 3, 0).
                vector3Array[x] = new Vector3(array2D[x].x, array2D[x].y, z);
            }
            return vector3Array;
        }

    }
}
