// Stand-in for the Unity engine: UnityEngine.SceneManagement (scene loads through EngineHost.RegisterScene builders).
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
        public bool isLoaded => name != null;
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(EngineHost.ActiveScene);

        // Takes effect at the end of the current frame.
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !EngineHost.sceneBuilders.ContainsKey(sceneName))
            {
                EngineHost.Log("Error: Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Lifecycle.pendingScene = sceneName;
        }
        /// <summary>
        /// The mode is ignored, so an Additive load replaces the scene as Single does, and
        /// sceneLoaded always reports Single. Unity keeps the loaded scenes for Additive.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);

        internal static void RaiseSceneLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
            {
                try { h(scene, LoadSceneMode.Single); }
                catch (Exception e) { Messages.LogException(e, h.Target, "sceneLoaded"); }
            }
        }

        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
