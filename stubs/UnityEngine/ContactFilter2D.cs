// Stand-in for Unity's ContactFilter2D: which colliders a 2-D overlap query returns (triggers, layers).
namespace UnityEngine
{
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        /// <summary>A filter that lets every collider through, triggers included.</summary>
        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            layerMask = Physics2D.AllLayers;
            return this;
        }
    }
}
