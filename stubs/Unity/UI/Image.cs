// Stand-in for the Unity engine: a UI image with a sprite and a fill amount.
namespace UnityEngine.UI
{
    public sealed class Image : Graphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }
    }
}
