// Stand-in for the Unity engine: a screen-space overlay canvas whose RectTransform spans the screen,
// so that world units under it are pixels.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        internal override void OnAdded()
        {
            var rectTransform = (RectTransform)transform;
            rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
            rectTransform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }
}
