// Stand-in for the Unity engine: what a click on a UI object is sent to.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
