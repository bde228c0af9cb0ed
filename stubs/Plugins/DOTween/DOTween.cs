// Stands in for DOTween (DG.Tweening): tweens and sequences that interpolate for real on the engine's frame clock, driven by a
// hidden ticker behaviour; eases, loops (Restart/Yoyo/Incremental), callbacks and kill-by-target.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only the sine and power curves exist here. DOTween's Ease also has other eases, among them
    /// Expo, Circ, Elastic, Back, Bounce and Flash.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static Ticker ticker;

        static DOTween() { PlayerLoop.OnReset += active.Clear; }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Of(null, () => getter(), v => setter(v), endValue, duration);

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var t = Add(new Tweener(null, duration));
            t.begin = () => p => setter(startValue + (endValue - startValue) * p);
            return t;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (ticker == null)
            {
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(go);
                ticker = go.AddComponent<Ticker>();
            }
            active.Add(t);
            return t;
        }

        internal static void Remove(Tween t) => active.Remove(t);

        internal static int Kill(object target, bool complete)
        {
            var hit = active.FindAll(t => t.target != null && ReferenceEquals(t.target, target));
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        // The standard ease curves on x in [0, 1]; the power family is Quad (2) to Quint (5).
        internal static float Evaluate(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - (float)Math.Cos(x * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return (1f - (float)Math.Cos(x * Math.PI)) / 2f;
                case Ease.Unset: ease = Ease.OutQuad; break;
            }
            int k = ease - Ease.InQuad, n = 2 + k / 3;
            switch (k % 3)
            {
                case 0: return (float)Math.Pow(x, n);
                case 1: return 1f - (float)Math.Pow(1 - x, n);
                default: return x < 0.5f ? (float)(Math.Pow(2, n - 1) * Math.Pow(x, n)) : 1f - (float)Math.Pow(2 - 2 * x, n) / 2f;
            }
        }

        // Tweens whose target was destroyed are dropped; a throwing callback is logged and kills only its own tween.
        static void Tick(float dt)
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.nested) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(false); continue; }
                try { t.Advance(dt); }
                catch (Exception e) { Debug.LogException(e); t.Kill(false); }
            }
        }

        sealed class Ticker : MonoBehaviour
        {
            void Update() => Tick(Time.deltaTime);
        }
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, playing = true, begun, completed, killed, nested;

        // Moves the tween to `time` seconds past its start; true once it reached its end (then onComplete runs once).
        internal bool Goto(float time)
        {
            if (!begun) { begun = true; Begin(); }
            bool done = duration <= 0f || loops >= 0 && time >= duration * Math.Max(loops, 1);
            int loop = done ? Math.Max(loops, 1) - 1 : (int)(time / duration);
            Render(loop, done ? duration : time - loop * duration);
            if (done && !completed) { completed = true; onComplete?.Invoke(); }
            return done;
        }

        internal void Advance(float dt)
        {
            if (!playing) return;
            elapsed += dt;
            if (Goto(elapsed)) Kill(false);
        }

        internal abstract void Begin();
        internal abstract void Render(int loop, float time);

        /// <summary>
        /// DOTween's Play is an extension that returns the tween. This one returns nothing, so it
        /// cannot be chained. Nothing here ever sets playing to false, so calling it changes
        /// nothing.
        /// </summary>
        public void Play() => playing = true;

        internal void Kill(bool complete)
        {
            if (killed) return;
            if (complete && !completed && loops >= 0) Goto(float.MaxValue);
            killed = true;
            DOTween.Remove(this);
        }
    }

    // One value driven by a progress p: 0 at the start, 1 at the end (beyond 1 for incremental loops).
    public class Tweener : Tween
    {
        internal Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(object target, float duration) { this.target = target; this.duration = duration; }

        internal static Tweener Of(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            var t = DOTween.Add(new Tweener(target, duration));
            t.begin = () => { float a = get(), d = t.relative ? end : end - a; return p => set(a + d * p); };
            return t;
        }

        internal static Tweener Of(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            var t = DOTween.Add(new Tweener(target, duration));
            t.begin = () => { Vector3 a = get(), d = t.relative ? end : end - a; return p => set(a + d * p); };
            return t;
        }

        internal static Tweener Of(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            var t = DOTween.Add(new Tweener(target, duration));
            t.begin = () => { Color a = get(), d = t.relative ? end : end - a; return p => set(a + d * p); };
            return t;
        }

        internal override void Begin() => apply = begin();

        internal override void Render(int loop, float time)
        {
            float x = duration > 0f ? time / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) x = 1f - x;
            float p = DOTween.Evaluate(ease, x);
            apply(loopType == LoopType.Incremental ? loop + p : p);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> tweens = new List<KeyValuePair<float, Tween>>();
        readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        float last = -1f;
        int lastLoop;

        internal Sequence() { ease = Ease.Linear; }

        // A tween appended once the sequence has begun (from one of its callbacks) plays on its own from now.
        public Sequence Append(Tween t)
        {
            if (begun || t == null) return this;
            t.nested = true;
            DOTween.Remove(t);
            tweens.Add(new KeyValuePair<float, Tween>(duration, t));
            duration += t.duration * Math.Max(t.loops, 1);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            if (!begun) duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (begun) callback();
            else callbacks.Add(new KeyValuePair<float, TweenCallback>(duration, callback));
            return this;
        }

        internal override void Begin() { }

        /// <summary>
        /// The sequence's loop type is never read, so Yoyo or Incremental loops still run each pass
        /// forward from the start. In DOTween, a Yoyo sequence plays backward on odd loops.
        /// </summary>
        internal override void Render(int loop, float time)
        {
            if (loop != lastLoop) { lastLoop = loop; last = -1f; foreach (var t in tweens) t.Value.completed = false; }
            time = duration * DOTween.Evaluate(ease, duration > 0f ? time / duration : 1f);
            foreach (var t in tweens)
            {
                float local = time - t.Key;
                if (local >= 0f && !t.Value.completed) t.Value.Goto(local);
            }
            foreach (var c in callbacks)
                if (c.Key > last && c.Key <= time) c.Value();
            last = time;
        }
    }

    /// <summary>
    /// DOTween offers many more settings, such as SetDelay, SetId, SetUpdate and OnUpdate; only
    /// these five exist here.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        // As DOTween's, a null tween is let be.
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Kill(complete); }
    }
}
