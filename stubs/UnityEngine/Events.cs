// Stands in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvents with runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only runtime listeners exist in this stub, so Invoke calls just those; Unity's
        /// UnityEvent also invokes persistent listeners set in the Inspector.
        /// </summary>
        [NonSerialized] internal List<Delegate> calls = new List<Delegate>();
        internal void Add(Delegate d) { if (d != null) (calls ??= new List<Delegate>()).Add(d); }
        /// <summary>
        /// Removes only the last matching entry, so a delegate added twice stays once; Unity's
        /// RemoveListener removes every matching call.
        /// </summary>
        internal void Remove(Delegate d) { if (calls == null) return; int i = calls.LastIndexOf(d); if (i >= 0) calls.RemoveAt(i); }
        internal Delegate[] Snapshot() => calls == null ? Array.Empty<Delegate>() : calls.ToArray();
        public void RemoveAllListeners() => calls?.Clear();
        // Listener count (for code and tests that check a binding happened).
    }

    [Serializable] public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Snapshot()) a(); }
    }
    [Serializable] public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Snapshot()) a(arg0, arg1); }
    }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Snapshot()) a(arg0, arg1, arg2); }
    }
    [Serializable] public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (UnityAction<T0, T1, T2, T3> a in Snapshot()) a(arg0, arg1, arg2, arg3); }
    }
}
