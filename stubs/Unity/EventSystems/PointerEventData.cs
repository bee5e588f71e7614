// Stand-in for the Unity engine: the data of a click.
namespace UnityEngine.EventSystems
{
    public sealed class PointerEventData
    {
    }
}
