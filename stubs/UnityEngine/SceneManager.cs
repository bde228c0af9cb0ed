// Stands in for Unity's UnityEngine.SceneManagement: scene names and load events; scenes are not written, so a loaded scene is empty.
// Loading a scene (Single) destroys every root object not marked DontDestroyOnLoad, at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum LocalPhysicsMode { None, Physics2D, Physics3D }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode; public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        public string name => SceneManager.Info(handle)?.name ?? "";
        /// <summary>
        /// The path is always built from a fixed Assets/Scenes folder and the scene name, whereas
        /// Unity returns the scene asset's real path.
        /// </summary>
        public string path => SceneManager.Info(handle) is SceneManager.SceneInfo i ? "Assets/Scenes/" + i.name + ".unity" : "";
        public int buildIndex => SceneManager.Info(handle)?.buildIndex ?? -1;
        public bool IsValid() => SceneManager.Info(handle) != null;
        /// <summary>
        /// Only the active scene reports roots here; any other loaded scene gives an empty array,
        /// whereas Unity returns the roots that belong to that scene.
        /// </summary>
        public GameObject[] GetRootGameObjects() => handle == SceneManager.active ? GameObject.sceneRoots.Where(g => !g.dontDestroyOnLoad && !g.destroyed).ToArray() : new GameObject[0];
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static partial class SceneManager
    {
        internal sealed class SceneInfo { public int handle, buildIndex; public string name; public bool loaded; }
        // The name of the scene the program starts in.
        public static string firstSceneName = "Main";
        static readonly List<string> buildNames = new List<string>();
        static readonly List<SceneInfo> scenes = new List<SceneInfo>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static int active;
        static int nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() => ResetScenes();
        internal static SceneInfo Info(int handle) => scenes.FirstOrDefault(s => s.handle == handle);
        /// <summary>
        /// A name that is not yet known is appended to the build list, so loading any scene name
        /// succeeds and gets a new build index, unlike Unity, which logs an error for a scene not
        /// in the build settings.
        /// </summary>
        static int IndexOf(string name) { int i = buildNames.IndexOf(name); if (i < 0) { buildNames.Add(name); i = buildNames.Count - 1; } return i; }
        static Scene S(SceneInfo i) => new Scene { handle = i?.handle ?? 0 };
        static SceneInfo Add(string name) { var i = new SceneInfo { handle = ++nextHandle, name = name, buildIndex = IndexOf(name), loaded = true }; scenes.Add(i); return i; }

        internal static void ResetScenes()
        {
            scenes.Clear(); pending.Clear();
            active = Add(firstSceneName).handle;
        }

        public static int sceneCount => scenes.Count;
        public static Scene GetActiveScene() => new Scene { handle = active };
        public static bool SetActiveScene(Scene scene)
        {
            if (Info(scene.handle) == null) return false;
            var old = GetActiveScene(); active = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneByName(string name) => S(scenes.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int index) => S(scenes.FirstOrDefault(s => s.buildIndex == index));

        /// <summary>
        /// A build index outside the list becomes the name "Scene" plus the index and loads as a
        /// new empty scene, whereas Unity logs an error and loads nothing.
        /// </summary>
        static string NameOf(int index) => index >= 0 && index < buildNames.Count ? buildNames[index] : "Scene" + index;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, mode, null));
        public static void LoadScene(string sceneName, LoadSceneParameters p) => LoadScene(sceneName, p.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters p) => LoadSceneAsync(sceneName, p.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options = UnloadSceneOptions.None)
        {
            var info = Info(scene.handle);
            if (info == null || scenes.Count < 2) return null;
            var op = new AsyncOperation();
            PlayerLoop.Poll(() =>
            {
                scenes.Remove(info); info.loaded = false;
                if (active == info.handle) active = scenes[0].handle;
                sceneUnloaded?.Invoke(scene);
                op.Complete();
                return true;
            });
            return op;
        }

        // Runs queued loads at the start of a frame.
        internal static void ProcessPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.op != null && !p.op.allowSceneActivation) { p.op.progress = 0.9f; continue; }
                pending.Remove(p);
                Scene loaded;
                if (p.mode == LoadSceneMode.Single)
                {
                    foreach (var r in GameObject.sceneRoots.ToArray()) if (!r.dontDestroyOnLoad) Object.DestroyImmediate(r);
                    var olds = scenes.ToArray();
                    scenes.Clear();
                    var info = Add(p.name);
                    var old = GetActiveScene();
                    active = info.handle;
                    Time.levelLoadTime = Time.time;
                    foreach (var o in olds) sceneUnloaded?.Invoke(S(o));
                    loaded = S(info);
                    activeSceneChanged?.Invoke(old, loaded);
                }
                else loaded = S(Add(p.name));
                sceneLoaded?.Invoke(loaded, p.mode);
                p.op?.Complete();
            }
        }
    }
}
