// Stand-in for the Unity engine: a named input action, enabled from the start as project-wide actions
// are; triggered only in the frame after the host pressed it.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        internal static readonly Dictionary<string, InputAction> All = new();
        internal int pressedFrame = -1;

        private bool _enabled = true;

        public bool triggered => _enabled && pressedFrame == Time.frameCount;

        public void Enable()
        {
            _enabled = true;
        }

        public void Disable()
        {
            _enabled = false;
        }

        internal static InputAction Find(string actionName)
        {
            if (!All.TryGetValue(actionName, out InputAction action))
            {
                action = new InputAction();
                All[actionName] = action;
            }
            return action;
        }
    }
}
