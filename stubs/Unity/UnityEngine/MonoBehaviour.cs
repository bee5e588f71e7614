// Stand-in for the Unity engine: a script component. Its messages (Awake, OnEnable, Start, Update,
// ...) are found by reflection and sent by the host's frame loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;

        internal override void OnEnabledChanged()
        {
            if (enabled)
            {
                Engine.Awaken(this);
            }
            else
            {
                Engine.Disable(this);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }
    }
}
