// Stand-in for the Unity engine: a UnityEvent's listener.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
