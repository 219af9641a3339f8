// Stand-in for Unity's ParticleSystem: it records whether it plays, its module settings and how many particles were
// emitted; nothing is simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public int particleCount { get; private set; }

        float simulationSpeed = 1f, gravityModifierMultiplier = 1f, rateOverTime = 10f;
        MinMaxCurve startSize = 1f, startSpeed = 5f, startLifetime = 5f;

        public void Play() { isPlaying = true; isPaused = false; }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Pause() { isPlaying = false; isPaused = true; }
        /// <summary>
        /// In this stub particleCount only ever grows through Emit and Simulate. In Unity particles
        /// die after their lifetime, and the live count is capped by main.maxParticles.
        /// </summary>
        public void Emit(int count) => particleCount += count;
        /// <summary>Advances by t seconds: emits what the rate would emit in that time.</summary>
        public void Simulate(float t) => particleCount += Mathf.FloorToInt(rateOverTime * t);

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
            public float gravityModifierMultiplier { get => ps.gravityModifierMultiplier; set => ps.gravityModifierMultiplier = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            /// <summary>
            /// Only the constant is stored, and Simulate reads only this field, so the separate
            /// emissionRate property has no effect in this stub. In Unity the obsolete emissionRate
            /// is the same setting as emission.rateOverTime.
            /// </summary>
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value.constant; }
        }

        /// <summary>
        /// Only a constant is kept in this stub. Unity's MinMaxCurve also holds curve and
        /// random-between-two modes.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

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
