// Stand-in for the Unity engine: how a force is applied to a rigidbody.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }
}
