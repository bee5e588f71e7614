// Stand-in for the Unity engine: Quit ends the host's run.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get; internal set; }

        public static void Quit()
        {
            isPlaying = false;
        }
    }
}
