// Stands in for UnityEngine.SceneManagement: scenes are builders registered with Engine.RegisterScene;
// LoadScene takes effect at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return IsValid(); } }
        public bool IsValid() { return !string.IsNullOrEmpty(name); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.s_ActiveScene, buildIndex = Engine.s_SceneOrder.IndexOf(Engine.s_ActiveScene) };
        }
        public static void LoadScene(string sceneName) { Engine.s_PendingScene = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { Engine.s_PendingScene = Engine.s_SceneOrder[sceneBuildIndex]; }
    }
}
