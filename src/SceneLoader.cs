/*
 * Loads a scene by its name through Unity's SceneManager, replacing the scenes that are open.
 */
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    public static void LoadLevel(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
