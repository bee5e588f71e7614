// Stand-in for the Unity engine: a fixed 1280 by 720 screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }
}
