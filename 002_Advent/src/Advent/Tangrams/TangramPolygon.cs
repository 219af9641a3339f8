/*
 * Serializable holder for one polygon's vertex list, used for tangram child shapes.
 */
using UnityEngine;

namespace Advent.Tangrams
{
    /// <summary>
    /// Simple class for storing tangram child polygons.
    /// </summary>
    [System.Serializable]
    public class TangramPolygon
    {
        public System.Collections.Generic.List<Vector2> vertices;

        public TangramPolygon()
        {
            vertices = new System.Collections.Generic.List<Vector2>();
        }

        public TangramPolygon(System.Collections.Generic.IList<Vector2> verts)
        {
            vertices = new System.Collections.Generic.List<Vector2>();
            vertices.Clear();
            // Copies the given vertices into a new list, so later changes to the caller's list do
            // not affect this polygon.
            vertices.AddRange(verts);
        }
    }
}
