// Stand-in for the Unity engine: a texture asset, a blank placeholder.
namespace UnityEngine
{
    public sealed class Texture2D : Object
    {
    }
}
