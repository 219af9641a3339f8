/*
 * Builds meshes and outline vertex rings for tangram pieces from 2D point lists. GenerateMesh
 * borrows a shared PolygonCollider2D, giving it the points and enabling it only around the
 * CreateMesh call, so the collider keeps the last shape it was given. GenerateOutlineVectors
 * pushes each edge sideways by a fixed distance and intersects neighbouring pushed edges to get
 * the outline corners.
 */
using UnityEngine;
using System.Collections.Generic;
using Unity.VectorGraphics;

namespace Advent.Tangrams
{
    /// <summary>
    /// Used to dynamically generate tangram pieces from an arbitrary list of points.
    /// </summary>
    public class TangramMeshGenerator : MonoBehaviour
    {
        public static TangramMeshGenerator instance;

        public PolygonCollider2D polygonHelper;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Generates a mesh from the given list of points. A polygon collider2d is enabled temporarily to generate the mesh.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public Mesh GenerateMesh(List<Vector2> points)
        {
            // Fewer than three points cannot form a polygon, so null is returned and the collider
            // is left untouched.
            if (points.Count < 3)
            {
                return null;
            }

            polygonHelper.enabled = true;
            polygonHelper.points = points.ToArray();

            // Neither the rigidbody position nor its rotation is applied, so the mesh is in the
            // collider's local space.
            Mesh mesh = polygonHelper.CreateMesh(false, false);
            if (mesh != null)
            {
                mesh.name = "Generated Polygon";
            }

            polygonHelper.enabled = false;

            return mesh;
        }

        /// <summary>
        /// Generates the vectors that form an outline around a tangram piece.
        /// https://stackoverflow.com/questions/36598057/create-outline-mesh-from-polygon-mesh
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public Vector2[] GenerateOutlineVectors(IList<Vector2> points, float lineOffsetDistance)
        {
            Vector2[] lineNormals = new Vector2[points.Count];
            Vector2[] offsetVertices = new Vector2[points.Count * 2];
            Vector2[] intersectionPoints = new Vector2[points.Count];

            for (int i = 0; i < points.Count; i++)
            {
                Vector2 p1 = points[i];
                Vector2 p2 = points[(i + 1) % points.Count];

                // Edge direction turned -90 degrees about z; for counter-clockwise points this
                // faces outward, e.g. edge (0,0) to (1,0) gives (0,-1).
                lineNormals[i] = Quaternion.AngleAxis(-90, Vector3.forward) * (p2 - p1).normalized;

                Vector2 v1 = p1 + lineNormals[i] * lineOffsetDistance;
                Vector2 v2 = p2 + lineNormals[i] * lineOffsetDistance;

                offsetVertices[2 * i] = v1;
                offsetVertices[2 * i + 1] = v2;
            }

            for (int i = 0; i < points.Count; i++)
            {
                Vector2 p1 = offsetVertices[2 * i];
                Vector2 p2 = offsetVertices[(2 * i + 1) % offsetVertices.Length];
                Vector2 p3 = offsetVertices[(2 * i + 2) % offsetVertices.Length];
                Vector2 p4 = offsetVertices[(2 * i + 3) % offsetVertices.Length];

                Vector2 intersection = VectorUtils.IntersectLines(p1, p2, p3, p4);
                // Parallel edges have no intersection and give infinity; the fallback is halfway
                // between edge i's offset start and edge i+1's offset end.
                if (intersection.x == Mathf.Infinity)
                {
                    intersection = Vector3.Lerp(p1, p4, 0.5f);
                }
                // Edges i and i+1 meet at input vertex i+1, so outline point k sits beside input
                // point k.
                intersectionPoints[(i + 1) % points.Count] = intersection;
            }
            return intersectionPoints;
        }
    }
}
