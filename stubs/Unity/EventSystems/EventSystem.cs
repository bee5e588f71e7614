// Stand-in for the Unity engine: sends a click to the topmost enabled UI graphic under the point that
// is a raycast target, or to the nearest parent of it that handles clicks.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class EventSystem
    {
        /// <summary>
        /// Later objects in the scene are drawn on top, as later siblings are in Unity.
        /// </summary>
        internal static GameObject Click(Vector2 point)
        {
            Graphic top = Engine.SceneComponents<Graphic>()
                .LastOrDefault(g => g.enabled && g.raycastTarget && ((RectTransform)g.transform).ScreenRect.Contains(point));
            for (Transform current = top?.transform; current != null; current = current.parent)
            {
                IPointerClickHandler handler = current.gameObject.components.OfType<IPointerClickHandler>().FirstOrDefault();
                if (handler != null)
                {
                    handler.OnPointerClick(new PointerEventData());
                    return current.gameObject;
                }
            }
            return null;
        }
    }
}
