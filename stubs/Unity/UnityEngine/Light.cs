// Stand-in for the Unity engine: a light, which only holds its state.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
