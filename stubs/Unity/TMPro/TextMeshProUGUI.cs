// Stand-in for the Unity engine's TextMeshPro package: a UI text.
using UnityEngine.UI;

namespace TMPro
{
    public sealed class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }
}
