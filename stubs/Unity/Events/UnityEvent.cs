// Stand-in for the Unity engine: an event with the listeners a scene wires to it.
namespace UnityEngine.Events
{
    public sealed class UnityEvent
    {
        private UnityAction _listeners;

        public void AddListener(UnityAction call)
        {
            _listeners += call;
        }

        public void Invoke()
        {
            _listeners?.Invoke();
        }
    }
}
