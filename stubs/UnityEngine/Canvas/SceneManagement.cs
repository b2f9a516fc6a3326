// Stand-in for UnityEngine.SceneManagement (Unity engine): records which scene the game asked to load, unloads the open one and tells sceneLoaded; no scene file is read.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _active = new Scene { name = "" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _active;

        // The scene that was open is unloaded at the end of the frame, as a single load does.
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject root in EngineLoop.AllGameObjects().Where(item => item.transform.parent == null)) Object.Destroy(root);
            _active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }
    }
}
