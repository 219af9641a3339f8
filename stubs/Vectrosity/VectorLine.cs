// Stand-in for Vectrosity's VectorLine (with LineType, Joins, EndCap): a line keeps its points, width, caps and texture,
// and owns a GameObject with a RectTransform as Vectrosity's line mesh does; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }
    public enum Joins { Fill, Weld, None }
    public enum EndCap { Front, Back, Both, Mirror, None }

    public class VectorLine
    {
        static readonly Dictionary<string, Texture2D[]> endCaps = new Dictionary<string, Texture2D[]>();
        readonly GameObject vectorObject;
        readonly float width;
        readonly LineType lineType;
        string m_EndCap;

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins)
        {
            points3 = points;
            this.width = width;
            this.lineType = lineType;
            vectorObject = new GameObject(name, typeof(RectTransform));
        }

        public List<Vector3> points3 { get; set; }
        public RectTransform rectTransform => vectorObject != null ? (RectTransform)vectorObject.transform : null;
        public Texture texture { get; set; }
        public float textureScale { get; set; }
        /// <summary>The name of a cap registered with SetEndCap, or null for none.</summary>
        public string endCap
        {
            get => m_EndCap;
            set
            {
                if (!string.IsNullOrEmpty(value) && !endCaps.ContainsKey(value)) { Debug.LogError("End cap \"" + value + "\" is not set up"); return; }
                m_EndCap = value;
            }
        }

        /// <summary>
        /// Only the textures are kept under the name; the cap type and offset are ignored, where
        /// Vectrosity uses them to build the cap.
        /// </summary>
        public static void SetEndCap(string name, EndCap capType, float offset, params Texture2D[] textures) => endCaps[name] = textures;
        public void SetCanvas(GameObject canvas) => vectorObject.transform.SetParent(canvas.transform, false);
        public void Draw() { }
        public int GetSegmentNumber()
        {
            if (lineType == LineType.Continuous) return Mathf.Max(0, points3.Count - 1);
            return lineType == LineType.Discrete ? points3.Count / 2 : points3.Count;
        }
        /// <summary>
        /// Every index gives the constructor's width, as no per-segment widths are kept here.
        /// </summary>
        public float GetWidth(int index) => width;
        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            if (line.vectorObject != null) Object.Destroy(line.vectorObject);
            line = null;
        }
    }
}
