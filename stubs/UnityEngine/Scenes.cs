// Stand-in for Unity's scene management and events: scenes the host registers by name and build
// index, loaded singly or additively on the next frame; UnityAction and UnityEvent. Also the two
// namespaces the game imports without using (UnityEngine.UI, UnityStandardAssets.ImageEffects).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public int buildIndex = -1;
        public bool loaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public int buildIndex { get { return data?.buildIndex ?? -1; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        /// <summary>
        /// An invalid scene gives an empty array here, and an unloaded one still gives its old root
        /// list, where Unity throws an ArgumentException because the scene is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.ToArray(); }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Tuple<int, Action>> build = new Dictionary<string, Tuple<int, Action>>();
        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly List<Tuple<string, LoadSceneMode, AsyncOperation>> pending = new List<Tuple<string, LoadSceneMode, AsyncOperation>>();
        private static SceneData untitled;
        internal static SceneData loadingscene;

        /// <summary>Adds a scene to the build: its name, build index and the code that creates its objects.</summary>
        public static void AddToBuild(string name, int buildIndex, Action create)
        {
            build[name] = Tuple.Create(buildIndex, create);
        }

        public static int sceneCount { get { return scenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(scenes[index]); }
        public static Scene GetActiveScene() { return new Scene(ActiveData()); }
        public static Scene GetSceneByName(string name) { return new Scene(scenes.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!build.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(Tuple.Create(sceneName, mode, op));
            return op;
        }

        internal static SceneData ActiveData()
        {
            var active = scenes.FirstOrDefault();
            if (active != null) return active;
            if (untitled == null || !untitled.loaded) untitled = new SceneData { name = "Untitled", loaded = true };
            return untitled;
        }

        internal static IEnumerable<SceneData> LoadedScenes()
        {
            return untitled != null && untitled.loaded ? scenes.Concat(new[] { untitled }).ToList() : scenes.ToList();
        }

        internal static void ProcessLoads()
        {
            var list = pending.ToList();
            pending.Clear();
            foreach (var p in list)
            {
                if (p.Item2 == LoadSceneMode.Single) UnloadAll();
                var data = new SceneData { name = p.Item1, buildIndex = build[p.Item1].Item1, loaded = true };
                scenes.Add(data);
                if (p.Item2 == LoadSceneMode.Single) Engine.levelloadtime = Time.time;
                loadingscene = data;
                Engine.loading++;
                try { build[p.Item1].Item2(); }
                finally
                {
                    loadingscene = null;
                    Engine.EndLoading();
                }
                p.Item3.isDone = true;
            }
        }

        internal static void UnloadAll()
        {
            foreach (var s in LoadedScenes())
            {
                foreach (var root in s.roots.ToList()) root.DestroyTree();
                s.loaded = false;
            }
            scenes.Clear();
            untitled = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        protected readonly List<UnityAction> listeners = new List<UnityAction>();
        public void RemoveAllListeners() { listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        /// <summary>
        /// Only listeners added through AddListener run here; Unity's Invoke also calls the
        /// persistent listeners set up in the Inspector, which this stub has no place to hold.
        /// </summary>
        public void Invoke() { foreach (var call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Only imported by the game; nothing in it is used.</summary>
    internal static class Placeholder { }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Only imported by the game; nothing in it is used.</summary>
    internal static class Placeholder { }
}
