// Stand-in for the Unity engine: loads the scene that the host registered under a name, at the end of
// the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };

        public static void LoadScene(string sceneName)
        {
            Engine.PendingScene = sceneName;
        }
    }
}
