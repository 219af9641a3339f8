// Stand-in for Unity's ParticleSystemRenderer: a renderer whose material the code sets; no particles are drawn.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer { }
}
