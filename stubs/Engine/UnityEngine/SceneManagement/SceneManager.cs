// Stand-in for UnityEngine.SceneManagement and UnityEngine.Events.UnityAction: a scene is only a name; loading one raises activeSceneChanged.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _activeScene = new() { name = "Main" };

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static void LoadScene(string sceneName)
        {
            var oldScene = _activeScene;
            _activeScene = new Scene { name = sceneName };
            activeSceneChanged?.Invoke(oldScene, _activeScene);
        }
    }
}
