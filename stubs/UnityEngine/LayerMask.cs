// Stand-in for Unity's LayerMask: the layer names of a new project's built-in layers.
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The index of a built-in layer, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
            => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(builtInLayers, layerName);
    }
}
