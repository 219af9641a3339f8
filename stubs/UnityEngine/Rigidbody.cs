// Stand-in for Unity's 3-D Rigidbody: it keeps its velocities, damping and interpolation; nothing moves by itself.
// AddForce (ForceMode.Force) changes the velocity by force / mass over one fixed step, as the solver would.
namespace UnityEngine
{
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity, angularVelocity;
        public float mass = 1f, linearDamping, angularDamping = 0.05f;
        public RigidbodyInterpolation interpolation;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 force) => linearVelocity += force / Mathf.Max(mass, 0.0001f) * Time.fixedDeltaTime;
    }
}
