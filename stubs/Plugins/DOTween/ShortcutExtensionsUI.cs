// Stands in for DOTween's shortcut extensions (DG.Tweening) on Material, Camera and UI components.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            Tweener.Of(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            Tweener.Of(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            Tweener.Of(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Tweener.Of(target, () => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tweener.Of(target, () => target.alpha, x => target.alpha = x, endValue, duration);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            Tweener.Of(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration);

        // The text is typed in: the first p-th of the new text's characters are shown.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            // richTextEnabled is ignored here, so tags are cut mid-way and shown as plain
            // characters. DOTween, with the flag on, treats them as tags while typing.
            var t = DOTween.Add(new Tweener(target, duration)).SetEase(Ease.Linear);
            t.begin = () => p => target.text = endValue.Substring(0, (int)(endValue.Length * Mathf.Clamp01(p)));
            return t;
        }
    }
}
