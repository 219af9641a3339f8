// Stand-in for Unity's CameraClearFlags: how a camera clears its target (kept, nothing is drawn).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
}
