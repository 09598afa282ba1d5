// Stand-in for Unity's scene loading (UnityEngine.SceneManagement). Scenes are not files here:
// LoadScene destroys every object that DontDestroyOnLoad does not keep, then raises sceneLoaded,
// and whoever listens (the host) builds that scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            Engine.UnloadScene();
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }
    }
}
