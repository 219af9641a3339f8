// Stand-in for Unity's LayerMask: a bit mask of layers (as the inspector sets it) and the layer names of a new project's built-in layers.
namespace UnityEngine
{
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The index of a built-in layer, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
            => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(builtInLayers, layerName);
    }
}
