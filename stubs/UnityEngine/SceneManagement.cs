// Stand-in for Unity's SceneManager: scenes are names only (no scene files); loading destroys the old scene's objects
// (not the DontDestroyOnLoad ones) at the end of the frame, makes the named scene active and raises the events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName ?? "";
        public string path => "Assets/Scenes/" + name + ".unity";
        public int buildIndex => SceneManager.BuildIndex(name);
        public bool IsValid() => sceneName != null;
        public GameObject[] GetRootGameObjects() => StandIn.RootsOfScene(name).ToArray();
        public bool Equals(Scene o) => name == o.name;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => name.GetHashCode();
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        const string FirstScene = "Boot";
        static string active = FirstScene;
        static readonly List<string> loaded = new List<string> { FirstScene };
        static readonly List<string> known = new List<string> { FirstScene };
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Any name not yet known is appended to the list and given the next index, so a scene that
        /// was never registered still gets a number, unlike Unity, where a scene outside the build
        /// settings has build index -1.
        /// </summary>
        internal static int BuildIndex(string name) { if (!known.Contains(name)) known.Add(name); return known.IndexOf(name); }
        internal static bool IsLoaded(string name) => loaded.Contains(name);
        internal static void ResetScenes()
        {
            active = FirstScene; loaded.Clear(); loaded.Add(FirstScene); known.Clear(); known.Add(FirstScene); pending.Clear();
        }
        public static Scene GetActiveScene() => new Scene(active);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int buildIndex) => LoadScene(known[buildIndex], LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int buildIndex) => Queue(known[buildIndex], LoadSceneMode.Single);
        /// <summary>
        /// The unload finishes inside this call, and the returned operation is already complete. In
        /// Unity the unload runs over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Unload(sceneName);
            op.Complete();
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name), "Scene name is empty");
            BuildIndex(name);
            Debug.Log($"[Player] LoadScene {name}");
            var op = new AsyncOperation();
            pending.Add((name, mode, op));
            return op;
        }
        static void Unload(string name)
        {
            foreach (var go in StandIn.RootsOfScene(name).ToArray()) Object.DestroyImmediate(go);
            loaded.Remove(name);
            sceneUnloaded?.Invoke(new Scene(name));
        }
        internal static void ProcessPendingLoads()
        {
            while (pending.Count > 0)
            {
                var (name, mode, op) = pending[0];
                pending.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                    foreach (var old in loaded.ToArray()) Unload(old);
                loaded.Add(name);
                var previous = GetActiveScene();
                if (mode == LoadSceneMode.Single) { active = name; activeSceneChanged?.Invoke(previous, new Scene(name)); }
                Time.LevelLoaded();
                sceneLoaded?.Invoke(new Scene(name), mode);
                op.Complete();
            }
        }
    }
}
