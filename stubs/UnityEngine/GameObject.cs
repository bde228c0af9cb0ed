// Stands in for Unity's GameObject: name, active flag, tag, layer, components, and the scene's root list.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> sceneRoots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset, dontDestroyOnLoad;
        bool _active = true;
        internal void SetActiveRaw(bool v) => _active = v;
        string _tag = "Untagged";
        /// <summary>
        /// Any int is kept in this stub; Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name; isAsset = asset;
            var t = new Transform(); t.gameObject = this; components.Add(t);
            if (!asset) sceneRoots.Add(this);
        }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Always gives the active scene in this stub, unlike Unity, where it is the scene the
        /// object belongs to.
        /// </summary>
        public Scene scene => SceneManager.GetActiveScene();
        /// <summary>
        /// Any string is accepted as a tag and CompareTag just compares strings; Unity throws when
        /// an undefined tag is set and logs an error when one is compared.
        /// </summary>
        public string tag { get => _tag; set => _tag = value; }
        public bool CompareTag(string t) => _tag == t;
        public bool activeSelf => _active;
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) if (!t.gameObject._active) return false;
                return true;
            }
        }
        internal bool inScene => !isAsset && !destroyed;

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            bool now = activeInHierarchy;
            if (was != now && inScene) LifeCycle.ActivationChanged(this, now);
        }

        // Runs Awake/OnEnable on a freshly built (asset-like) hierarchy that enters the scene.
        internal void AttachToScene()
        {
            foreach (var go in SelfAndDescendants()) go.isAsset = false;
            if (transform.parent == null && !sceneRoots.Contains(this)) sceneRoots.Add(this);
            if (activeInHierarchy) LifeCycle.ActivationChanged(this, true);
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in transform.children.ToArray())
                foreach (var g in c.gameObject.SelfAndDescendants()) yield return g;
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) { if (transform is RectTransform rt) return rt; return transform.BecomeRect(); }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            c.OnAdded();
            if (inScene && activeInHierarchy) LifeCycle.Awaken(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(string className) => AddComponent(TypeNames.Component(className));

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        // Finds a component by its class name (simple or full), as host components are fetched by the hot-fix.
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject go, Type type, bool inactive, List<Component> list)
        {
            if (!inactive && !go.activeInHierarchy) return;
            foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (var ch in go.transform.children.ToArray()) Collect(ch.gameObject, type, inactive, list);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public Component GetComponentInParent(Type type, bool includeInactive = false) => GetComponentsInParent(type, includeInactive).FirstOrDefault();
        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToArray()) if (c is MonoBehaviour && !c.destroyed) any |= Messages.Send(c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored and each object up the chain is sent
        /// DontRequireReceiver, so a missing receiver is never reported, unlike Unity under
        /// RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// The options argument is ignored here too, as each object gets DontRequireReceiver, so no
        /// error is logged when nothing receives the message, unlike Unity under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var go in SelfAndDescendants().ToArray()) if (go.activeInHierarchy) go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        // Find: by name among active objects, or by path "a/b" (a leading "/" anchors it at a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.TrimStart('/');
            int i = parts.IndexOf('/');
            string first = i < 0 ? parts : parts.Substring(0, i);
            var all = sceneRoots.ToArray().SelectMany(r => name.StartsWith("/") ? new[] { r } : r.SelfAndDescendants());
            foreach (var go in all)
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                var t = i < 0 ? go.transform : go.transform.Find(parts.Substring(i + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        /// <summary>
        /// An undefined tag just yields an empty array here; Unity throws a UnityException for a
        /// tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            sceneRoots.ToArray().SelectMany(r => r.SelfAndDescendants()).Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        internal override void DestroyNow()
        {
            if (destroyed) return;
            var t = transform;
            if (inScene && activeInHierarchy) LifeCycle.ActivationChanged(this, false);
            foreach (var go in SelfAndDescendants().ToArray())
            {
                foreach (var c in go.components.ToArray()) c.DestroyComponent(false);
                go.destroyed = true;
            }
            t.parentInternal?.children.Remove(t);
            t.parentInternal = null;
            sceneRoots.Remove(this);
        }
    }
}
