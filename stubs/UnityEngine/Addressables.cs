// Stands in for Unity's Addressables (UnityEngine.AddressableAssets) and its async handles (UnityEngine.ResourceManagement):
// an address is a file under AssetDatabaseFiles.Root ("UI/FriendPanel.prefab"); operations complete on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // The shared state behind handles of any type.
    internal sealed class Operation
    {
        internal object result; internal AsyncOperationStatus status; internal Exception exception; internal bool done; internal string name = "";
        internal event Action<Operation> completed;
        internal readonly TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
        internal Func<(object, Exception)> work;
        internal int refs = 1;
        internal void Finish()
        {
            if (done) return;
            try { (result, exception) = work(); } catch (Exception e) { (result, exception) = (null, e); }
            status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            done = true;
            if (exception != null) Debug.LogException(exception);
            try { completed?.Invoke(this); } finally { completed = null; tcs.TrySetResult(result); }
        }
        internal static Operation Start(string name, Func<(object, Exception)> work)
        {
            var op = new Operation { name = name, work = work };
            PlayerLoop.Poll(() => { op.Finish(); return true; });
            return op;
        }
        internal void OnCompleted(Action<Operation> a) { if (done) a(this); else completed += a; }
    }

    public struct AsyncOperationHandle : IEnumerator, IEquatable<AsyncOperationHandle>
    {
        internal Operation op;
        internal AsyncOperationHandle(Operation op) { this.op = op; }
        /// <summary>
        /// A handle with no operation gives null here; Unity throws for an invalid handle.
        /// </summary>
        public object Result => op?.result;
        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        public bool IsDone => op == null || op.done;
        /// <summary>
        /// Progress here is only 0 or 1; Unity's handle also reports the values in between while it
        /// loads.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => op?.exception;
        public Task<object> Task => op?.tcs.Task ?? System.Threading.Tasks.Task.FromResult<object>(null);
        /// <summary>
        /// Removing a handler does nothing in this stub, so the handler still runs on completion;
        /// Unity unsubscribes it.
        /// </summary>
        public event Action<AsyncOperationHandle> Completed { add { var a = value; op?.OnCompleted(o => a(new AsyncOperationHandle(o))); } remove { } }
        /// <summary>
        /// Handlers added here are dropped and never called; Unity calls them when the operation is
        /// destroyed.
        /// </summary>
        public event Action<AsyncOperationHandle> Destroyed { add { } remove { } }
        public bool IsValid() => op != null && op.refs > 0;
        public AsyncOperationHandle<T> Convert<T>() => new AsyncOperationHandle<T>(op);
        public object WaitForCompletion() { op?.Finish(); return Result; }
        object IEnumerator.Current => Result;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
        public bool Equals(AsyncOperationHandle other) => op == other.op;
        public override int GetHashCode() => op?.GetHashCode() ?? 0;
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator, IEquatable<AsyncOperationHandle<TObject>>
    {
        internal Operation op;
        internal AsyncOperationHandle(Operation op) { this.op = op; }
        public TObject Result => op?.result is TObject t ? t : default;
        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        public bool IsDone => op == null || op.done;
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => op?.exception;
        public Task<TObject> Task { get { var o = op; return o == null ? System.Threading.Tasks.Task.FromResult(default(TObject)) : o.tcs.Task.ContinueWith(t => t.Result is TObject r ? r : default, TaskContinuationOptions.ExecuteSynchronously); } }
        public event Action<AsyncOperationHandle<TObject>> Completed { add { var a = value; op?.OnCompleted(o => a(new AsyncOperationHandle<TObject>(o))); } remove { } }
        public event Action<AsyncOperationHandle> Destroyed { add { } remove { } }
        public bool IsValid() => op != null && op.refs > 0;
        public TObject WaitForCompletion() { op?.Finish(); return Result; }
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.op);
        object IEnumerator.Current => Result;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
        public bool Equals(AsyncOperationHandle<TObject> other) => op == other.op;
        public override int GetHashCode() => op?.GetHashCode() ?? 0;
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
    public struct InstantiationParameters
    {
        public Vector3 Position { get; } public Quaternion Rotation { get; } public Transform Parent { get; } public bool InstantiateInWorldPosition { get; } public bool SetPositionRotation { get; }
        public InstantiationParameters(Transform parent, bool instantiateInWorldSpace) { Parent = parent; InstantiateInWorldPosition = instantiateInWorldSpace; Position = Vector3.zero; Rotation = Quaternion.identity; SetPositionRotation = false; }
        public InstantiationParameters(Vector3 position, Quaternion rotation, Transform parent) { Parent = parent; Position = position; Rotation = rotation; InstantiateInWorldPosition = false; SetPositionRotation = true; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public object Key { get; }
        public Type Type { get; }
        public InvalidKeyException(object key, Type type) : base($"InvalidKeyException: No Location found for Key={key}, Type={type}") { Key = key; Type = type; }
    }

    public static partial class Addressables
    {
        static readonly HashSet<GameObject> instances = new HashSet<GameObject>();

        static (object, Exception) Load(object key, Type type)
        {
            var asset = AssetDatabaseFiles.Load(key?.ToString(), type);
            return asset == null ? (null, (Exception)new InvalidKeyException(key, type)) : (asset, null);
        }
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            new AsyncOperationHandle<TObject>(Operation.Start(key?.ToString(), () => Load(key, typeof(TObject))));
        /// <summary>
        /// trackHandle is ignored here and every instance is tracked, so ReleaseInstance on the
        /// GameObject works even with false; in Unity it works only for tracked handles.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            Instantiate(key, new InstantiationParameters(parent, instantiateInWorldSpace));
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true) =>
            Instantiate(key, new InstantiationParameters(position, rotation, parent));
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, InstantiationParameters p, bool trackHandle = true) => Instantiate(key, p);
        static AsyncOperationHandle<GameObject> Instantiate(object key, InstantiationParameters p)
        {
            return new AsyncOperationHandle<GameObject>(Operation.Start(key?.ToString(), () =>
            {
                var (a, err) = Load(key, typeof(GameObject));
                if (err != null) return (null, err);
                var go = p.SetPositionRotation ? Object.Instantiate((GameObject)a, p.Position, p.Rotation, p.Parent) : Object.Instantiate((GameObject)a, p.Parent, p.InstantiateInWorldPosition);
                instances.Add(go);
                return (go, null);
            }));
        }
        /// <summary>
        /// Only instances made by InstantiateAsync are handled; a loaded asset passed here is not
        /// released, unlike Unity, which lowers its reference count.
        /// </summary>
        public static void Release<TObject>(TObject obj) { if (obj is GameObject go && instances.Contains(go)) ReleaseInstance(go); }
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => Release((AsyncOperationHandle)handle);
        public static void Release(AsyncOperationHandle handle) { if (handle.op == null) return; handle.op.refs--; if (handle.Result is GameObject go && instances.Contains(go)) ReleaseInstance(go); }
        // Destroys an instance made by InstantiateAsync; false for anything else.
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance is null || !instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }
        public static bool ReleaseInstance(AsyncOperationHandle handle) => ReleaseInstance(handle.Result as GameObject);
        public static bool ReleaseInstance(AsyncOperationHandle<GameObject> handle) => ReleaseInstance(handle.Result);
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            // The address is cut to its file name and loaded through SceneManager by that name,
            // and priority is ignored; Unity resolves the address through its catalog.
            var name = System.IO.Path.GetFileNameWithoutExtension(key?.ToString() ?? "");
            var sop = SceneManager.LoadSceneAsync(name, loadMode);
            sop.allowSceneActivation = activateOnLoad;
            var op = new Operation { name = name, work = () => (new SceneInstance { Scene = SceneManager.GetSceneByName(name) }, null) };
            sop.completed += _ => op.Finish();
            return new AsyncOperationHandle<SceneInstance>(op);
        }
        /// <summary>
        /// autoReleaseHandle is ignored here; when it is true, Unity releases the handle after the
        /// unload.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
        {
            var sop = SceneManager.UnloadSceneAsync(scene.Scene);
            var op = new Operation { name = scene.Scene.name, work = () => (scene, null) };
            if (sop == null) PlayerLoop.Poll(() => { op.Finish(); return true; }); else sop.completed += _ => op.Finish();
            return new AsyncOperationHandle<SceneInstance>(op);
        }
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle handle, bool autoReleaseHandle = true) => UnloadSceneAsync(handle.Result is SceneInstance s ? s : default, autoReleaseHandle);
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true) => UnloadSceneAsync(handle.Result, autoReleaseHandle);
        internal static void ResetInstances() => instances.Clear();
    }
}
