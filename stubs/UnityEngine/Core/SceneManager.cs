// Stand-in for UnityEngine.SceneManagement (real work: loads applied at the end of the frame, host hooks build the scene).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int m_handle;

        internal Scene(string name, int buildIndex, int handle)
        {
            this.name = name;
            this.buildIndex = buildIndex;
            m_handle = handle;
        }

        public string name { get; }
        public int buildIndex { get; }
        public bool IsValid() => m_handle != 0;
    }

    public static class SceneManager
    {
        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad", -1, -1);

        private static readonly List<string> s_buildScenes = new List<string>();
        private static readonly List<AsyncOperation> s_pending = new List<AsyncOperation>();
        private static Scene s_active;
        private static int s_nextHandle = 1;
        private static bool s_loadedAny;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host: the scenes of the build, index = build index. The player starts in scene 0.</summary>
        public static void SetBuildScenes(params string[] sceneNames)
        {
            s_buildScenes.Clear();
            s_buildScenes.AddRange(sceneNames);
            if (!s_loadedAny)
            {
                s_active = default;
            }
        }

        public static Scene GetActiveScene()
        {
            if (!s_active.IsValid())
            {
                s_active = new Scene(s_buildScenes.Count > 0 ? s_buildScenes[0] : "", s_buildScenes.Count > 0 ? 0 : -1, s_nextHandle++);
            }
            return s_active;
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_buildScenes.Count)
            {
                Debug.LogError("Cannot load scene: invalid build index " + sceneBuildIndex);
                return null;
            }
            return LoadSceneAsync(s_buildScenes[sceneBuildIndex]);
        }

        /// <summary>The load is applied at the end of the frame; held at progress 0.9 while allowSceneActivation is false.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // A name not in the build list is still queued here and later loads as a scene with
            // build index -1. Unity logs an error for a scene missing from the build and returns
            // null.
            var operation = new AsyncOperation { m_sceneName = sceneName };
            s_pending.Add(operation);
            return operation;
        }

        internal static void ProcessPendingLoads()
        {
            foreach (AsyncOperation operation in s_pending.ToArray())
            {
                operation.progress = 0.9f;
                if (operation.allowSceneActivation)
                {
                    s_pending.Remove(operation);
                    Apply(operation.m_sceneName);
                    operation.progress = 1f;
                    operation.isDone = true;
                }
            }
        }

        /// <summary>Unloads the current scene's objects, makes the new scene active, runs its hook, then sceneLoaded.</summary>
        private static void Apply(string sceneName)
        {
            PlayerLoopHost.DestroySceneObjects();
            s_active = new Scene(sceneName, s_buildScenes.IndexOf(sceneName), s_nextHandle++);
            s_loadedAny = true;
            if (PlayerLoopHost.s_sceneHooks.TryGetValue(sceneName, out System.Action hook))
            {
                try
                {
                    hook();
                }
                catch (System.Exception e)
                {
                    PlayerLoopHost.ReportException(e, sceneName, "scene hook");
                }
            }
            if (sceneLoaded != null)
            {
                foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                {
                    try
                    {
                        // Handlers always get Single here, because the stub has no additive loads;
                        // Unity passes the mode the load was asked with.
                        handler(s_active, LoadSceneMode.Single);
                    }
                    catch (System.Exception e)
                    {
                        PlayerLoopHost.ReportException(e, sceneName, "sceneLoaded");
                    }
                }
            }
            PlayerLoopHost.RaiseSceneLoaded(sceneName);
        }

        internal static void Reset()
        {
            s_buildScenes.Clear();
            s_pending.Clear();
            s_active = default;
            s_loadedAny = false;
            sceneLoaded = null;
        }
    }
}
