// Stand-in for the Unity engine: the other side of a collision.
namespace UnityEngine
{
    public sealed class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
    }
}
