// Stand-in for the Unity engine: a sprite asset, a blank placeholder with a name.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
