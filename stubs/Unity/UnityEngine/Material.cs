// Stand-in for the Unity engine: a material, which holds a colour.
namespace UnityEngine
{
    public sealed class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; } = Color.white;
    }
}
