// Stand-in for UnityEngine.SceneManagement: loading a scene destroys the objects not kept across
// loads, makes its name active and runs the host's builder for it (EngineHost.SceneBuilders).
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
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        internal static void HostReset() => sceneLoaded = null;

        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };

        /// <summary>Loads in the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        /// <summary>Progress reaches 0.9 in the next frame and stays there while
        /// allowSceneActivation is false; the scene loads in the frame after it is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation { sceneName = sceneName, mode = mode };
            EngineHost.loads.Add(op);
            return op;
        }

        public static bool UnloadScene(string sceneName)
        {
            EngineHost.Unload(sceneName);
            return true;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal SceneManagement.LoadSceneMode mode;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }
}
