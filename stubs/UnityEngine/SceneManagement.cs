// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): it records the scene
// asked for; the host then replaces the scene's objects, keeping those marked DontDestroyOnLoad.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene asked for, until the host has loaded it.
        /// </summary>
        public static string sm_sceneToLoad;

        public static void LoadScene(string sceneName)
        {
            sm_sceneToLoad = sceneName;
        }
    }
}
