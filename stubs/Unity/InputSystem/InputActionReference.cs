// Stand-in for the Unity engine: an asset naming an input action.
namespace UnityEngine.InputSystem
{
    public sealed class InputActionReference : ScriptableObject
    {
        public InputAction action => InputAction.Find(name);
    }
}
