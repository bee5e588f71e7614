// Stand-in for the Unity engine: cursor lock modes.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }
}
