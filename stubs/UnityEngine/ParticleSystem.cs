// Stand-in for Unity's ParticleSystem: remembers that it was told to play; no particles are simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }
}
