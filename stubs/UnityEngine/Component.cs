// Stands in for Unity's Component, Behaviour and MonoBehaviour, and the message/life-cycle rules that drive them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        internal virtual void OnAdded() { }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => go.GetComponentInChildren(t, includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => go.GetComponentsInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(results);
        public Component GetComponentInParent(Type t) => go.GetComponentInParent(t);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public Component[] GetComponentsInParent(Type t, bool includeInactive = false) => go.GetComponentsInParent(t, includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, parameter, options);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Unity refuses to destroy a Transform and logs an error, while this stub destroys the
            // whole GameObject instead.
            if (this is Transform) { go.DestroyNow(); return; }
            DestroyComponent(true);
            go?.components.Remove(this);
        }
        // Removes this component from the life cycle: OnDisable (when it was enabled and asked for), then OnDestroy.
        internal virtual void DestroyComponent(bool disableFirst) { destroyed = true; }
    }

    public partial class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, started, enabledState;
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (awoken && go != null && go.inScene && go.activeInHierarchy)
                {
                    if (value) LifeCycle.Enable(this); else LifeCycle.Disable(this, false);
                }
            }
        }
        public bool isActiveAndEnabled => m_Enabled && awoken && !destroyed && go != null && go.activeInHierarchy;

        internal override void DestroyComponent(bool disableFirst)
        {
            if (destroyed) return;
            if (disableFirst) LifeCycle.Disable(this, true);
            if (awoken) Messages.Call(this, "OnDestroy");
            destroyed = true;
            if (this is MonoBehaviour mb) { PlayerLoop.StopCoroutines(mb, null); PlayerLoop.CancelInvokes(mb, null); }
            PlayerLoop.live.Remove(this);
        }
    }

    public partial class MonoBehaviour : Behaviour
    {

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(r, methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, method);
            PlayerLoop.coroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in PlayerLoop.coroutines.ToArray()) if (c.owner == this && c.routine == routine) c.Stop(); }
        public void StopCoroutine(string methodName) => PlayerLoop.StopCoroutines(this, methodName);
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => PlayerLoop.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvokes(this, methodName);
        public bool IsInvoking() => PlayerLoop.invokes.Any(i => i.owner == this);
        public bool IsInvoking(string methodName) => PlayerLoop.invokes.Any(i => i.owner == this && i.method == methodName);
    }

    // Finds and calls message methods (Awake, Update, OnTriggerEnter…) by reflection, public or not, declared anywhere in the hierarchy.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MethodInfo[] All(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var ms)) return ms;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition() || SameSig(o, m)))
                            list.Add(m);
                return cache[(type, name)] = list.ToArray();
            }
        }
        static bool SameSig(MethodInfo a, MethodInfo b) => a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));

        internal static MethodInfo Find(Type type, string name, object arg)
        {
            var ms = All(type, name);
            return ms.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
        }
        internal static bool Call(object target, string name) => Send(target, name, null);
        internal static bool Send(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name, arg);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
    }

    // Awake/OnEnable/OnDisable as objects enter, leave or change activation in the scene.
    internal static class LifeCycle
    {
        // Runs on the object whose activation changed and on its children that follow it (those active themselves).
        internal static void ActivationChanged(GameObject go, bool active, bool root = true)
        {
            if ((!root && !go.activeSelf) || go.destroyed) return;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (active) Awaken(c); else Disable(c as Behaviour, true);
                if (!active && c is MonoBehaviour mb) { PlayerLoop.StopCoroutines(mb, null); }
            }
            foreach (var t in go.transform.children.ToArray())
                if (!active || go.activeInHierarchy) ActivationChanged(t.gameObject, active, false);
        }
        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b)) { c.OnSceneEnter(); return; }
            if (!b.awoken)
            {
                b.awoken = true;
                PlayerLoop.live.Add(b);
                Messages.Call(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabled) Enable(b);
        }
        internal static void Enable(Behaviour b)
        {
            if (b.enabledState || b.destroyed) return;
            b.enabledState = true;
            Messages.Call(b, "OnEnable");
        }
        internal static void Disable(Behaviour b, bool always)
        {
            if (b == null || !b.enabledState) return;
            b.enabledState = false;
            Messages.Call(b, "OnDisable");
        }
    }

    public partial class Component { internal virtual void OnSceneEnter() { } }
}
