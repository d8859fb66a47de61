// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager, Scene): the active scene's name and LoadScene through the host's scene builders.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name
        {
            get { return sceneName ?? ""; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        // Destroys every object not kept by DontDestroyOnLoad at once, sets the active scene, then calls the
        // builder the host registered for that name, if any.
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}
