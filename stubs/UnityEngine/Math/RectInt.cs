// Stand-in for Unity's RectInt (UnityEngine): real math, no engine.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct RectInt
    {
        int m_XMin;
        int m_YMin;
        int m_Width;
        int m_Height;

        public RectInt(int xMin, int yMin, int width, int height) { m_XMin = xMin; m_YMin = yMin; m_Width = width; m_Height = height; }
        public RectInt(Vector2Int position, Vector2Int size) { m_XMin = position.x; m_YMin = position.y; m_Width = size.x; m_Height = size.y; }

        public int x { get => m_XMin; set => m_XMin = value; }
        public int y { get => m_YMin; set => m_YMin = value; }
        public int width { get => m_Width; set => m_Width = value; }
        public int height { get => m_Height; set => m_Height = value; }

        public Vector2Int position
        {
            get => new Vector2Int(m_XMin, m_YMin);
            set { m_XMin = value.x; m_YMin = value.y; }
        }

        public Vector2Int size
        {
            get => new Vector2Int(m_Width, m_Height);
            set { m_Width = value.x; m_Height = value.y; }
        }

        // Half-open: min edges inclusive, max edges exclusive.
        public bool Contains(Vector2Int position)
        {
            int x0 = Math.Min(m_XMin, m_XMin + m_Width), x1 = Math.Max(m_XMin, m_XMin + m_Width);
            int y0 = Math.Min(m_YMin, m_YMin + m_Height), y1 = Math.Max(m_YMin, m_YMin + m_Height);
            return position.x >= x0 && position.y >= y0 && position.x < x1 && position.y < y1;
        }

        public override string ToString() => "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
    }
}
