// Stand-in for the Unity engine: where the pointer was clicked.
namespace UnityEngine.EventSystems
{
    public sealed class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}
