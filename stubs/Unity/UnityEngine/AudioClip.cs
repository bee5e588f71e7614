// Stand-in for the Unity engine: a sound asset, a blank placeholder with a name and a length.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }
}
