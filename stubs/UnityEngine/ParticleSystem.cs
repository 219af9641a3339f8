// Stand-in for Unity's ParticleSystem: it records whether it is playing; nothing is emitted or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>The old emission setting: particles emitted per second.</summary>
        public float emissionRate { get; set; } = 10f;

        SpriteRenderer shapeSpriteRenderer;
        bool colorOverLifetimeEnabled;
        MinMaxGradient colorOverLifetimeColor = new MinMaxGradient(new Gradient());
        public ShapeModule shape => new ShapeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            /// <summary>The sprite whose outline the particles are emitted from.</summary>
            public SpriteRenderer spriteRenderer { get => ps.shapeSpriteRenderer; set => ps.shapeSpriteRenderer = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.colorOverLifetimeEnabled; set => ps.colorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => ps.colorOverLifetimeColor; set => ps.colorOverLifetimeColor = value; }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }
}
