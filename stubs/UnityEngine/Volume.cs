// Stand-in for the render pipeline's Volume (UnityEngine.Rendering): a post-processing volume; nothing is rendered.
namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour { public float weight = 1f; }
}
