// Stand-in for Unity's renderers (Renderer, SpriteRenderer): they keep their state and bounds; nothing is drawn.
namespace UnityEngine
{
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// Unity's isVisible is true only while some camera sees the renderer. This stub checks
        /// only the enabled flag and whether the GameObject is active.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        /// <summary>
        /// Here material and sharedMaterial return the same object, and a blank material is made
        /// only when none is set. In Unity, reading material gives the renderer its own copy of the
        /// shared material.
        /// </summary>
        public Material material { get => m_Material != null ? m_Material : m_Material = new Material(); set => m_Material = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Vector2 m_Size = Vector2.one;
        public bool flipX, flipY;
        public SpriteDrawMode drawMode;
        public SpriteMaskInteraction maskInteraction;
        public Sprite sprite
        {
            get => m_Sprite;
            set { bool changed = m_Sprite != value; m_Sprite = value; if (changed) foreach (var cb in spriteChangeCallbacks.ToArray()) cb(this); }
        }
        readonly System.Collections.Generic.List<UnityEngine.Events.UnityAction<SpriteRenderer>> spriteChangeCallbacks = new System.Collections.Generic.List<UnityEngine.Events.UnityAction<SpriteRenderer>>();
        /// <summary>The callback runs each time the shown sprite changes (an animation's next frame sets it).</summary>
        public void RegisterSpriteChangeCallback(UnityEngine.Events.UnityAction<SpriteRenderer> callback) => spriteChangeCallbacks.Add(callback);
        public Color color { get => m_Color; set => m_Color = value; }
        public Vector2 size { get => drawMode == SpriteDrawMode.Simple && m_Sprite != null ? (Vector2)m_Sprite.bounds.size : m_Size; set => m_Size = value; }
        /// <summary>The sprite's box in the renderer's own space (before the transform).</summary>
        public Bounds localBounds => new Bounds(Vector3.zero, m_Sprite != null && drawMode == SpriteDrawMode.Simple ? m_Sprite.bounds.size : (Vector3)m_Size);
        public override Bounds bounds
        {
            get
            {
                var s = m_Sprite != null && drawMode == SpriteDrawMode.Simple ? (Vector2)m_Sprite.bounds.size : m_Size;
                var b = new Bounds(transform.TransformPoint(Vector3.zero), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(new Vector3(-s.x / 2, -s.y / 2)));
                b.Encapsulate(transform.TransformPoint(new Vector3(s.x / 2, s.y / 2)));
                b.Encapsulate(transform.TransformPoint(new Vector3(-s.x / 2, s.y / 2)));
                b.Encapsulate(transform.TransformPoint(new Vector3(s.x / 2, -s.y / 2)));
                return b;
            }
        }
    }
}
