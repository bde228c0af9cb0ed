// Stands in for Unity's player loop: a frame clock that tests and HostApp drive, running Start/Update/coroutines/LateUpdate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        public static float FrameTime = 0.05f;
        public static event Action OnReset;
        internal static readonly List<Behaviour> live = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<Func<bool>> pollers = new List<Func<bool>>();
        internal static bool inFrame;

        // Calls poll once per frame (at the start of the frame) until it returns true; async operations complete this way.
        internal static void Poll(Func<bool> poll) { lock (pollers) pollers.Add(poll); }
        internal static void ScheduleDestroy(Object o, float at) { if (!destroys.Any(d => ReferenceEquals(d.obj, o))) destroys.Add((o, at)); }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static void Run(float seconds) => Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end - 1e-4f) return false;
                Step();
            }
            return true;
        }

        public static void Step()
        {
            inFrame = true;
            var outer = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance);
            try
            {
                // Each frame moves the clock by the fixed FrameTime. Unity's deltaTime instead
                // follows the real length of each frame.
                Time.Advance(FrameTime);
                MainThreadContext.Instance.Drain();
                SceneManagement.SceneManager.ProcessPending();
                Func<bool>[] ps; lock (pollers) ps = pollers.ToArray();
                foreach (var p in ps)
                {
                    bool done;
                    try { done = p(); } catch (Exception e) { Debug.LogException(e); done = true; }
                    if (done) lock (pollers) pollers.Remove(p);
                }
                var bs = live.ToArray();
                // FixedUpdate runs exactly once per frame here. Unity runs it zero or more times
                // per frame so that it keeps pace with fixedDeltaTime.
                foreach (var b in bs) if (b.started && b.isActiveAndEnabled) Messages.Call(b, "FixedUpdate");
                Physics.SendStays();
                foreach (var b in bs)
                    if (!b.started && b.isActiveAndEnabled) { b.started = true; Messages.Call(b, "Start"); }
                foreach (var b in bs) if (b.started && b.isActiveAndEnabled) Messages.Call(b, "Update");
                RunInvokes();
                foreach (var c in coroutines.ToArray()) c.Tick(false);
                foreach (var b in bs) if (b.started && b.isActiveAndEnabled) Messages.Call(b, "LateUpdate");
                foreach (var c in coroutines.ToArray()) c.Tick(true);
                Input.EndFrame();
                foreach (var d in destroys.ToArray())
                    if (d.at <= Time.time + 1e-5f) { destroys.Remove(d); Object.DestroyImmediate(d.obj); }
            }
            finally { inFrame = false; System.Threading.SynchronizationContext.SetSynchronizationContext(outer); }
        }

        public static void Reset()
        {
            for (int guard = 0; guard < 10 && GameObject.sceneRoots.Count > 0; guard++)
                foreach (var r in GameObject.sceneRoots.ToArray()) { try { r.DestroyNow(); } catch (Exception e) { Debug.LogException(e); } GameObject.sceneRoots.Remove(r); }
            live.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            Physics.ResetTriggers();
            lock (pollers) pollers.Clear();
            MainThreadContext.Instance.Clear();
            Time.ResetClock();
            Input.ResetState();
            PlayerPrefs.DeleteAll();
            Application.ResetRecords();
            // Unity seeds Random differently at each start. Here every reset reseeds it with 0, so
            // runs repeat the same sequence.
            Random.InitState(0);
            SceneManagement.SceneManager.ResetScenes();
            AssetDatabaseFiles.ClearCache();
            AddressableAssets.Addressables.ResetInstances();
            OnReset?.Invoke();
        }

        internal static void StopCoroutines(MonoBehaviour owner, string method)
        {
            foreach (var c in coroutines.ToArray()) if (c.owner == owner && (method == null || c.method == method)) c.Stop();
        }

        internal sealed class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) =>
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, rate = rate });
        internal static void CancelInvokes(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.at > Time.time + 1e-5f) continue;
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                if (i.owner.isActiveAndEnabled || i.rate <= 0) Messages.Call(i.owner, i.method);
            }
        }
    }

    // Like Unity's main-thread context: an await inside a frame resumes at the start of a later frame, on the thread that runs frames.
    internal sealed class MainThreadContext : System.Threading.SynchronizationContext
    {
        internal static readonly MainThreadContext Instance = new MainThreadContext();
        readonly Queue<(System.Threading.SendOrPostCallback, object)> queue = new Queue<(System.Threading.SendOrPostCallback, object)>();
        public override void Post(System.Threading.SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
        public override void Send(System.Threading.SendOrPostCallback d, object state) => d(state);
        internal void Drain()
        {
            (System.Threading.SendOrPostCallback, object)[] items;
            lock (queue) { items = queue.ToArray(); queue.Clear(); }
            foreach (var (d, s) in items) { try { d(s); } catch (Exception e) { Debug.LogException(e); } }
        }
        internal void Clear() { lock (queue) queue.Clear(); }
    }

    public static partial class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Unity's realtimeSinceStartup follows the wall clock even while frames stall. Here it
        /// moves only when a frame is stepped.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float levelLoadTime;
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step; unscaledTime += step;
            deltaTime = step * timeScale; time += deltaTime;
        }
        internal static void ResetClock() { time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0; frameCount = 0; timeScale = 1; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// A coroutine yielding this resumes after the next frame's Update, like a null yield. In Unity
    /// it resumes after the physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        /// <summary>
        /// This stub has no constructor taking the predicate, so predicate stays null and
        /// keepWaiting throws. Unity's WaitUntil takes the predicate in its constructor.
        /// </summary>
        readonly Func<bool> predicate;
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        /// <summary>
        /// This stub has no constructor taking the predicate, so predicate stays null and
        /// keepWaiting throws. Unity's WaitWhile takes the predicate in its constructor.
        /// </summary>
        readonly Func<bool> predicate;
        public override bool keepWaiting => predicate();
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1;
        /// <summary>
        /// Unity's WaitForSecondsRealtime takes the seconds in its constructor. Here only the
        /// parameterless one exists, so waitTime must be set, and it is measured on the stepped
        /// frame clock rather than real time.
        /// </summary>
        public float waitTime { get; set; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < until - 1e-5f;
                if (!wait) until = -1;
                return wait;
            }
        }
    }

    // A running coroutine: a stack of nested enumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string method;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait; int waitFrame; float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner; this.routine = routine; this.method = method;
            stack.Push(routine);
        }
        internal void Stop() { done = true; PlayerLoop.coroutines.Remove(this); }

        internal void Tick(bool endOfFrame)
        {
            if (done) return;
            if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (endOfFrame != wait is WaitForEndOfFrame) return;
            if (!endOfFrame && Time.frameCount <= waitFrame) return;
            switch (wait)
            {
                case WaitForSeconds w: if (Time.time < waitUntil - 1e-5f) return; break;
                case Coroutine c: if (!c.done) return; break;
                case AsyncOperation a: if (!a.isDone) return; break;
            }
            Advance();
        }

        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e2) { stack.Push(e2); continue; }
                wait = y; waitFrame = Time.frameCount;
                if (y is WaitForSeconds ws) waitUntil = Time.time + ws.seconds;
                return;
            }
        }
    }
}
