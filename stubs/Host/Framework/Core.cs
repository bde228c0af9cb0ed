// Stand-in for the main app's core services that the hot-fix reaches: the Singleton2 base,
// the asset-path centre, the language table, paths and the main-thread queue.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Baidu.VR
{
    /// <summary>The main app's second name for 004's Singleton: the same shared instance of T.</summary>
    public class Singleton2<T> : Singleton<T> where T : class { }

    /// <summary>Runs actions queued from other threads on the next frame.</summary>
    public class Loom : MonoBehaviour
    {
        static readonly List<Action> queue = new List<Action>();
        static Loom() { PlayerLoop.OnReset += () => { lock (queue) queue.Clear(); }; }

        /// <summary>Makes sure the pump exists; call on the main thread.</summary>
        public static void Ensure() => _ = Singleton2<Loom>.Instance;

        public static void QueueOnMainThread(Action action)
        {
            lock (queue) queue.Add(action);
            // The main thread (not a pool thread, or one with a synchronisation context: the engine's
            // frames, a test's) makes sure the pump exists; other threads only queue.
            if (!System.Threading.Thread.CurrentThread.IsThreadPoolThread || System.Threading.SynchronizationContext.Current != null) Ensure();
        }

        void Update()
        {
            Action[] run;
            lock (queue) { run = queue.ToArray(); queue.Clear(); }
            foreach (var a in run) a();
        }
    }
}

/// <summary>
/// Maps an asset name to its address; the engine's Addressables load it from there. Each platform's
/// build ships its own variant of some views: "VR/UI/X.prefab" (platform 1), "Mobile/…" (2, 3) or
/// "PC/…" (4, 5) stands for "UI/X.prefab" where it exists.
/// </summary>
public class AssetsCenter : Baidu.VR.Singleton2<AssetsCenter>
{
    /// <summary>The platform the assets are built for (the program's platform table); HostApp sets it.</summary>
    public static int Platform;

    public string GetAssetsPath(string path)
    {
        string group = Platform == 1 ? "VR" : Platform == 2 || Platform == 3 ? "Mobile" : Platform == 4 || Platform == 5 ? "PC" : null;
        return group != null && File.Exists(Path.Combine(AssetDatabaseFiles.Root, group, path)) ? group + "/" + path : path;
    }
}

namespace Baidu.VR.Internal.Core.Utils
{
    /// <summary>
    /// The language table. The stand-in has no texts: a key stands for its own text, with {0},
    /// {1}… filled from the arguments; arguments for a text without placeholders follow it.
    /// </summary>
    public class Lang : Singleton2<Lang>
    {
        public string FormatString(string key, params object[] args)
        {
            string text = key;
            if (text == null) return null;
            if (args == null || args.Length == 0) return text;
            if (!text.Contains("{0")) return text + " " + string.Join(" ", args);
            return string.Format(text, args);
        }

        public string FormatErrorString(object code, params object[] args) => FormatString("error_" + code, args);
    }
}
