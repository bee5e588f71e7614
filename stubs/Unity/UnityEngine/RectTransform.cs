// Stand-in for the Unity engine: a UI transform with a size, its pivot and anchors at the centre.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        public Rect rect => new Rect(-_sizeDelta.x / 2f, -_sizeDelta.y / 2f, _sizeDelta.x, _sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// The rectangle on screen, for an object under an overlay canvas whose world units are pixels.
        /// </summary>
        internal Rect ScreenRect
        {
            get
            {
                Vector3 scale = lossyScale;
                float width = _sizeDelta.x * scale.x;
                float height = _sizeDelta.y * scale.y;
                return new Rect(position.x - width / 2f, position.y - height / 2f, width, height);
            }
        }
    }
}
