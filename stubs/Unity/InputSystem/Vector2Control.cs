// Stand-in for the Unity engine: an input control holding a 2D value.
namespace UnityEngine.InputSystem
{
    public sealed class Vector2Control
    {
        internal Vector2 value;

        public Vector2 ReadValue() => value;
    }
}
