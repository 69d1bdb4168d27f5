// Stand-in for Unity (UnityEngine.SceneManagement): scenes in the host's build order, loaded at the end of a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool loaded;

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Held at 0.9 while activation is not allowed, as Unity does.</summary>
        public float progress { get { return loaded ? 1f : 0.9f; } }

        public bool isDone { get { return loaded; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }

    public class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> buildScenes = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<int, AsyncOperation>> pending = new List<KeyValuePair<int, AsyncOperation>>();
        static string activeScene = "";

        /// <summary>Host-side: adds a scene to the build list (index = order added), with the method that builds
        /// its objects.</summary>
        public static void AddSceneToBuild(string sceneName, Action build = null)
        {
            buildScenes.Add(new KeyValuePair<string, Action>(sceneName, build));
        }

        public static Scene GetActiveScene() { return new Scene(activeScene); }

        public static void LoadScene(int sceneBuildIndex)
        {
            Queue(sceneBuildIndex, sceneBuildIndex.ToString());
        }

        public static void LoadScene(string sceneName)
        {
            Queue(buildScenes.FindIndex(s => s.Key == sceneName), sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Queue(buildScenes.FindIndex(s => s.Key == sceneName), sceneName);
        }

        static AsyncOperation Queue(int index, string shown)
        {
            if (index < 0 || index >= buildScenes.Count)
            {
                Debug.Log("Scene '" + shown + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<int, AsyncOperation>(index, op));
            return op;
        }

        /// <summary>The first load whose activation is allowed replaces every root object not kept by
        /// DontDestroyOnLoad.</summary>
        internal static void EndFrame()
        {
            // Unity completes queued loads in order, so a load held by allowSceneActivation =
            // false blocks the loads behind it. Here the first allowed load runs at once, and
            // every held load queued ahead of it is dropped without ever finishing.
            int i = pending.FindIndex(p => p.Value.allowSceneActivation);
            if (i < 0)
                return;
            KeyValuePair<int, AsyncOperation> load = pending[i];
            pending.RemoveRange(0, i + 1);
            foreach (GameObject go in PlayerLoop.GameObjects())
            {
                if (go.transform.parent == null && !go.m_DontDestroyOnLoad)
                    Object.DestroyImmediate(go);
            }
            activeScene = buildScenes[load.Key].Key;
            Time.LevelLoaded();
            buildScenes[load.Key].Value?.Invoke();
            load.Value.loaded = true;
        }

        internal static void Reset()
        {
            buildScenes.Clear();
            pending.Clear();
            activeScene = "";
        }
    }
}
