// Stand-in for the Unity engine: a UI element that is drawn, with a colour; the click ray stops at
// an enabled one that is a raycast target.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;
    }
}
