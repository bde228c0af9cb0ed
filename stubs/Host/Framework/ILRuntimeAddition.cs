// Stand-in for the main app's ILRuntime bridge: the host components that carry a hot-fix class
// (XRBehaviourUnity names it by scriptClassName), the hot-fix base class XRBehaviour, and the
// coroutine, addressable and timer helpers the hot-fix reaches through them. The hot-fix
// assembly runs as plain .NET here, so the class is created by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Baidu.VR;

namespace Baidu.VR.Zion.Internal.ILRuntimeAddition
{
    /// <summary>One scene reference handed to a hot-fix class, with an optional text value.</summary>
    [Serializable]
    public class ExtralData
    {
        public Transform parama;
        public string paramaName;

        public ExtralData() { }
        public ExtralData(Transform parama, string paramaName = null) { this.parama = parama; this.paramaName = paramaName; }
        public static implicit operator ExtralData(Transform t) => new ExtralData(t);
        public static implicit operator ExtralData(GameObject go) => new ExtralData(go == null ? null : go.transform);
    }

    /// <summary>The MonoBehaviour part of a host: the scene data that a hot-fix class reads.</summary>
    public class BaseMono : MonoBehaviour
    {
        public List<ExtralData> ExtralDatas = new List<ExtralData>();
        /// <summary>Text values for ExtralDatas, by index (prefab files list them apart).</summary>
        public List<string> ExtralDataNames = new List<string>();
        public string OtherData;

        protected void MergeExtralDataNames()
        {
            for (int i = 0; i < ExtralDataNames.Count && i < ExtralDatas.Count; i++)
                if (ExtralDatas[i] != null && ExtralDataNames[i] != null) ExtralDatas[i].paramaName = ExtralDataNames[i];
        }
    }

    /// <summary>The host component of a hot-fix class (the only concrete one of the family).</summary>
    public class XRBehaviourUnity : DeveloperTool.ILRuntimeAddition.XRBehaviourUnity { }

    /// <summary>Base class of every hot-fix behaviour; its host calls the life cycle on it.</summary>
    public class XRBehaviour
    {
        public XRBehaviourUnity BaseMono { get; set; }
        public GameObject gameObject => BaseMono == null ? null : BaseMono.gameObject;
        public Transform transform => BaseMono == null ? null : BaseMono.transform;
        public string name => BaseMono == null ? null : BaseMono.name;

        public virtual void Init() { }
        public virtual void Awake() { }
        public virtual void OnEnable() { }
        public virtual void Start() { }
        public virtual void Update() { }
        public virtual void LateUpdate() { }
        public virtual void FixedUpdate() { }
        public virtual void OnDisable() { }
        public virtual void OnDestroy() { }
        public virtual void OnTriggerEnter(Collider other) { }
        public virtual void OnTriggerStay(Collider other) { }
        public virtual void OnTriggerExit(Collider other) { }
        public virtual void OnCollisionEnter(Collision collision) { }
        public virtual void OnCollisionStay(Collision collision) { }
        public virtual void OnCollisionExit(Collision collision) { }
        /// <summary>A UI event from a UIEventSender below the host; false when it takes the event, true to pass it up.</summary>
        public virtual bool OnUIEventListener(string EventType, GameObject go) => true;

        public T GetComponent<T>() => BaseMono.GetComponent<T>();
        public Coroutine StartCoroutine(IEnumerator routine) => BaseMono.StartCoroutine(routine);
        public void StopCoroutine(Coroutine routine) => BaseMono.StopCoroutine(routine);
        public static void Destroy(UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);
        public static void Destroy(UnityEngine.Object obj, float t) => UnityEngine.Object.Destroy(obj, t);
        public static void DontDestroyOnLoad(UnityEngine.Object obj) => UnityEngine.Object.DontDestroyOnLoad(obj);
        public static T FindObjectOfType<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
        public static T Instantiate<T>(T original) where T : UnityEngine.Object => UnityEngine.Object.Instantiate(original);
    }

    /// <summary>Runs coroutines for plain hot-fix classes on a hidden host MonoBehaviour.</summary>
    public class CoroutineZion : Singleton2<CoroutineZion>
    {
        class Runner : MonoBehaviour { }
        static Runner runner;

        static Runner Host
        {
            get
            {
                if (runner == null)
                {
                    var go = new GameObject("[CoroutineZion]");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<Runner>();
                }
                return runner;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null && runner != null) runner.StopCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null && runner != null) runner.StopCoroutine(routine); }
        public void StopAllCoroutines() { if (runner != null) runner.StopAllCoroutines(); }
    }

    /// <summary>The host's addressable loader: hands on to the engine's Addressables.</summary>
    public static class InternalAddressable
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => Addressables.LoadAssetAsync<T>(key);
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
            => Addressables.InstantiateAsync(key, parent, instantiateInWorldSpace, trackHandle);
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null)
            => Addressables.InstantiateAsync(key, position, rotation, parent);
        public static void Release<T>(T obj) => Addressables.Release(obj);
        public static bool ReleaseInstance(GameObject instance) => Addressables.ReleaseInstance(instance);
    }

    /// <summary>The client's folders (under the persistent data folder) and streaming files.</summary>
    public static class PathUtils
    {
        static string Folder(string name)
        {
            var path = System.IO.Path.Combine(Application.persistentDataPath, name);
            System.IO.Directory.CreateDirectory(path);
            return path;
        }

        public static string UserCacheFloderPath => Folder("UserCache");
        public static string TexturesFolderPath => Folder("Textures");
        public static string VideosFolderPath => Folder("Videos");
        public static string GetStreamingFilePath(string name) => System.IO.Path.Combine(Application.streamingAssetsPath, name);
    }

    /// <summary>Delayed calls on the frame clock.</summary>
    public static class Timer
    {
        public static Coroutine DelayInvoke(float seconds, Action action) => CoroutineZion.Instance.StartCoroutine(Delay(seconds, action));

        static IEnumerator Delay(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action?.Invoke();
        }
    }
}

namespace Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition
{
    using Internal = Baidu.VR.Zion.Internal.ILRuntimeAddition;

    /// <summary>Hot-fix base class of the developer-tool scripts; the same family as the Internal one.</summary>
    public class XRBehaviour : Internal.XRBehaviour { }

    /// <summary>
    /// The host body shared by both namespaces: creates the class named by scriptClassName and
    /// forwards the life cycle, triggers, collisions and UI events to it.
    /// </summary>
    public abstract class XRBehaviourUnity : Internal.BaseMono
    {
        public string scriptClassName;
        Internal.XRBehaviour dllClass;
        bool initialised, awoken;

        /// <summary>
        /// The hot-fix class; made on first use when a caller reaches it before this host's Awake, and
        /// woken then if its object is active (a parent's Awake looking up a child's script), as if its
        /// Awake came first.
        /// </summary>
        public Internal.XRBehaviour DllClass
        {
            get { if (!awoken && gameObject.activeInHierarchy) Awake(); else CreateDllClass(); return dllClass; }
            set => dllClass = value;
        }

        static readonly Dictionary<string, System.Type> types = new Dictionary<string, System.Type>();

        /// <summary>Finds a class by full name in the loaded assemblies, loading "Hotfix" if needed.</summary>
        public static System.Type FindClass(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (types.TryGetValue(name, out var t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if ((t = asm.GetType(name)) != null) break;
            if (t == null)
            {
                try { t = Assembly.Load("Hotfix").GetType(name); } catch (Exception) { }
            }
            if (t != null) types[name] = t;
            return t;
        }

        void CreateDllClass()
        {
            if (initialised || string.IsNullOrEmpty(scriptClassName)) return;
            initialised = true;
            var type = FindClass(scriptClassName);
            if (type == null)
            {
                Debug.LogError("XRBehaviourUnity: class not found " + scriptClassName);
                return;
            }
            MergeExtralDataNames();
            dllClass = (Internal.XRBehaviour)Activator.CreateInstance(type, true);
            dllClass.BaseMono = (Internal.XRBehaviourUnity)this;
            dllClass.Init();
        }

        protected virtual void Awake()
        {
            CreateDllClass();
            if (dllClass == null || awoken) return;
            awoken = true;
            dllClass.Awake();
        }

        protected virtual void OnEnable() { Awake(); DllClass?.OnEnable(); }
        protected virtual void Start() { Awake(); DllClass?.Start(); }
        protected virtual void Update() => DllClass?.Update();
        protected virtual void LateUpdate() => DllClass?.LateUpdate();
        protected virtual void FixedUpdate() => DllClass?.FixedUpdate();
        protected virtual void OnDisable() => DllClass?.OnDisable();
        protected virtual void OnDestroy() => DllClass?.OnDestroy();
        protected virtual void OnTriggerEnter(Collider other) => DllClass?.OnTriggerEnter(other);
        protected virtual void OnTriggerStay(Collider other) => DllClass?.OnTriggerStay(other);
        protected virtual void OnTriggerExit(Collider other) => DllClass?.OnTriggerExit(other);
        protected virtual void OnCollisionEnter(Collision c) => DllClass?.OnCollisionEnter(c);
        protected virtual void OnCollisionStay(Collision c) => DllClass?.OnCollisionStay(c);
        protected virtual void OnCollisionExit(Collision c) => DllClass?.OnCollisionExit(c);

        /// <summary>Hands a UI event to the hot-fix class; false when it took it, true to pass it up.</summary>
        public bool OnUIEventListener(string eventType, GameObject go) => DllClass == null || DllClass.OnUIEventListener(eventType, go);
    }

    /// <summary>The coroutine runner as the developer-tool scripts name it.</summary>
    public class CoroutineZion : Internal.CoroutineZion { }
}
