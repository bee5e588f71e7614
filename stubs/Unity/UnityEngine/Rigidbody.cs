// Stand-in for the Unity engine: a rigidbody that keeps its state and velocities and simulates
// nothing.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public void WakeUp()
        {
        }

        /// <summary>
        /// An impulse away from the explosion, falling off to nothing at its radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 offset = transform.position - explosionPosition;
            float distance = offset.magnitude;
            if (distance > explosionRadius)
            {
                return;
            }
            Vector3 direction = (offset + Vector3.up * upwardsModifier).normalized;
            linearVelocity += direction * (explosionForce * (1f - distance / explosionRadius));
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += torque;
        }
    }
}
