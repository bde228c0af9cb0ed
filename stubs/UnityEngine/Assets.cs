// Stands in for Unity's asset loading: Resources, TextAsset, AsyncOperation, and the folder of plain asset files
// (AssetDatabaseFiles.Root) that Resources and Addressables read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class AssetDatabaseFiles
    {
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static void ClearCache() { lock (cache) cache.Clear(); }

        static readonly string[] textExt = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
        static string[] Extensions(Type t) =>
            t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) ? new[] { ".prefab" }
            : t == typeof(TextAsset) ? textExt
            : t == typeof(AnimationClip) ? new[] { ".anim" }
            : t == typeof(Object) ? new[] { ".prefab" }.Concat(textExt).ToArray()
            : AssetFactory.ImageType(t) ? imageExt : new string[0];

        // The file an address names: the address itself, or with the extension the asked type uses.
        public static string FindFile(string address, Type type)
        {
            var rel = address.Replace('\\', '/').TrimStart('/');
            var full = Path.Combine(Root, rel);
            if (File.Exists(full)) return full;
            foreach (var e in Extensions(type)) if (File.Exists(full + e)) return full + e;
            return null;
        }

        // Loads the asset at an address (relative to Root). A missing prefab or text is null; missing art is a blank placeholder.
        public static Object Load(string address, Type type)
        {
            if (string.IsNullOrEmpty(address)) return null;
            type ??= typeof(Object);
            // A render texture asset (Unity's ".renderTexture" file) is one RenderTexture, whichever texture member takes it.
            if (address.EndsWith(".renderTexture", StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(typeof(RenderTexture))) type = typeof(RenderTexture);
            var file = FindFile(address, type);
            var key = (file ?? address) + "|" + type.FullName;
            lock (cache) if (cache.TryGetValue(key, out var hit) && hit != null) return hit;
            Object result;
            if (file == null) result = Placeholder(type, address);
            else if (file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                var go = (GameObject)(cache.TryGetValue(file + "|" + typeof(GameObject).FullName, out var g) && g != null ? g : null) ?? PrefabFile.Load(file);
                go.name = Path.GetFileNameWithoutExtension(file);
                lock (cache) cache[file + "|" + typeof(GameObject).FullName] = go;
                result = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : type.IsInstanceOfType(go) ? go : null;
            }
            else if (type == typeof(TextAsset) || (type == typeof(Object) && textExt.Contains(Path.GetExtension(file).ToLowerInvariant())))
                result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            else if (type == typeof(AnimationClip)) result = AnimationClip.Read(file);
            else result = AssetFactory.FromFile(type, file) ?? Placeholder(type, address);
            if (result != null) lock (cache) cache[key] = result;
            return result;
        }
        public static T Load<T>(string address) where T : Object => Load(address, typeof(T)) as T;

        // A blank stand-in for art that is not shipped (sprites, textures, clips, materials…), named after the address.
        public static Object Placeholder(Type type, string address)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            var o = AssetFactory.Blank(type);
            if (o != null) o.name = Path.GetFileNameWithoutExtension(address);
            return o;
        }

        // Every asset of a type in a folder (recursively), as Resources.LoadAll does.
        internal static Object[] LoadAll(string folder, Type type)
        {
            var dir = Path.Combine(Root, folder.Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => Extensions(type).Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(f => Load(Path.GetRelativePath(Root, f), type)).Where(o => o != null).ToArray();
        }
    }

    // How asset types other than prefabs and text are made; the art types extend it (AssetFactory.Art.cs).
    internal static partial class AssetFactory
    {
        internal static bool ImageType(Type t) { bool r = false; IsImage(t, ref r); return r; }
        static partial void IsImage(Type t, ref bool result);
        static partial void Make(Type t, ref Object result);
        static partial void Read(Type t, string file, ref Object result);
        internal static Object Blank(Type t)
        {
            Object r = null; Make(t, ref r);
            if (r == null && !t.IsAbstract) r = (Object)Activator.CreateInstance(t, true);
            return r;
        }
        internal static Object FromFile(Type t, string file) { Object r = null; Read(t, file, ref r); return r; }
    }

    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { var b = data; int s = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0; return Encoding.UTF8.GetString(b, s, b.Length - s); } }
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public partial class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onDone;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        // A handler added after completion runs at once, as in Unity.
        public event Action<AsyncOperation> completed { add { if (isDone) value(this); else onDone += value; } remove => onDone -= value; }
        internal void Complete() { if (isDone) return; isDone = true; progress = 1f; OnComplete(); var d = onDone; onDone = null; d?.Invoke(this); }
        internal virtual void OnComplete() { }
        // Completes on the next frame.
        internal AsyncOperation CompleteNextFrame() { PlayerLoop.Poll(() => { Complete(); return true; }); return this; }
    }
    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        /// <summary>
        /// Reads null until the request completes, unlike Unity, where reading asset before the
        /// load is done finishes the load at once and returns it.
        /// </summary>
        public Object asset => isDone ? loaded : null;
    }

    public static partial class Resources
    {
        static string Address(string path) => "Resources/" + path.Replace('\\', '/').TrimStart('/');
        public static Object Load(string path) => AssetDatabaseFiles.Load(Address(path), typeof(Object));
        /// <summary>
        /// A missing art asset comes back as a blank placeholder, unlike Unity, where
        /// Resources.Load gives null for a path that does not exist.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) => AssetDatabaseFiles.Load(Address(path), systemTypeInstance);
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded right here during the call, unlike Unity, which loads in the
            // background; only isDone and the completed event wait for the next frame.
            var r = new ResourceRequest { loaded = Load(path, type) };
            r.CompleteNextFrame();
            return r;
        }
        public static Object[] LoadAll(string path) => AssetDatabaseFiles.LoadAll(Address(path), typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance) => AssetDatabaseFiles.LoadAll(Address(path), systemTypeInstance);
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).OfType<T>().ToArray();
        /// <summary>
        /// Unloads nothing here, unlike Unity, which frees assets that nothing references; it only
        /// completes on the next frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation().CompleteNextFrame();
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindObjectsOfType(type, true);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
    }
}
