// Stands in for DOTween's shortcut extensions (DG.Tweening): the DOxxx calls on Transform (the others in ShortcutExtensionsUI.cs).
// Each tween's target is the object it was called on, so DOKill(target) finds it.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        /// <summary>
        /// In DOTween, DOMove and its axis and local variants also take an optional snapping flag
        /// that rounds values to integers. None of them accepts it here.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Of(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, () => target.position.y, y => { var v = target.position; v.y = y; target.position = v; }, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Of(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, () => target.localPosition.x, x => { var v = target.localPosition; v.x = x; target.localPosition = v; }, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, () => target.localPosition.y, y => { var v = target.localPosition; v.y = y; target.localPosition = v; }, endValue, duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);

        // Euler angles run from the start to the end; in Fast mode an absolute end takes the short way round on each axis.
        static Tweener Rotate(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, RotateMode mode)
        {
            var t = DOTween.Add(new Tweener(target, duration));
            t.begin = () =>
            {
                Vector3 a = get(), d = t.relative ? end : end - a;
                if (mode == RotateMode.Fast && !t.relative)
                    for (int i = 0; i < 3; i++) d[i] = Mathf.Repeat(d[i] + 180f, 360f) - 180f;
                return p => set(a + d * p);
            };
            return t;
        }

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            var t = DOTween.Add(new Tweener(target, duration));
            t.begin = () =>
            {
                Quaternion a = target.rotation, b = Quaternion.LookRotation(towards - target.position);
                return p => target.rotation = Quaternion.Slerp(a, b, p);
            };
            return t;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, () => target.localScale.y, y => { var v = target.localScale; v.y = y; target.localScale = v; }, endValue, duration);

        // The local position jumps to a new random offset `vibrato` times over the duration, the offset fading out to the start.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10)
        {
            var t = DOTween.Add(new Tweener(target, duration));
            t.begin = () =>
            {
                Vector3 a = target.localPosition;
                var r = new System.Random();
                var offsets = new Vector3[Math.Max(vibrato, 1)];
                for (int i = 0; i < offsets.Length; i++)
                    offsets[i] = new Vector3((float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1) * strength;
                return p => target.localPosition = p >= 1f ? a : a + offsets[Math.Min((int)(p * offsets.Length), offsets.Length - 1)] * (1f - p);
            };
            return t;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
