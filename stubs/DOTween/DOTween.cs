// Small working replacement for the tween library: real tweens on the engine stand-in's frames,
// advanced by Time.deltaTime from one updater object kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutQuad, InBack, InCirc, OutCirc, OutCubic, InQuint, OutQuint }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool paused, running;
        // Called when the tween starts, after its delay: reads the start value and gives the setter for the eased progress.
        internal Func<Action<float>> begin;
        internal Action onStart, onComplete;
        Action<float> apply;

        // True when the tween is over: done, or its target destroyed (then without OnComplete).
        internal bool Step(float step)
        {
            if (target is UnityEngine.Object o && !o) return true;
            elapsed += step;
            if (elapsed < delay) return false;
            if (!running)
            {
                running = true;
                onStart?.Invoke();
                apply = begin?.Invoke();
            }
            float progress = duration > 0 ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
            apply?.Invoke(Eased(progress));
            if (progress < 1f) return false;
            onComplete?.Invoke();
            return true;
        }

        float Eased(float t) => ease switch
        {
            Ease.InBack => t * t * (2.70158f * t - 1.70158f),
            Ease.InCirc => 1 - MathF.Sqrt(1 - t * t),
            Ease.OutCirc => MathF.Sqrt(1 - (t - 1) * (t - 1)),
            Ease.OutCubic => 1 - MathF.Pow(1 - t, 3),
            Ease.InQuint => MathF.Pow(t, 5),
            Ease.OutQuint => 1 - MathF.Pow(1 - t, 5),
            _ => 1 - (1 - t) * (1 - t),
        };
    }

    public class Tweener : Tween { }

    public class Sequence : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static GameObject updater;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!updater)
            {
                updater = new GameObject("[DOTween]");
                updater.AddComponent<Updater>();
                UnityEngine.Object.DontDestroyOnLoad(updater);
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
                if (!tween.paused && tweens.Contains(tween) && tween.Step(Time.deltaTime)) tweens.Remove(tween);
        }

        public static Sequence Sequence() => Add(new Sequence());
        public static int Kill(object targetOrId) => tweens.RemoveAll(t => t.target == targetOrId);

        public static int TogglePauseAll()
        {
            foreach (Tween tween in tweens) tween.paused = !tween.paused;
            return tweens.Count;
        }

        class Updater : MonoBehaviour
        {
            void Update() => DOTween.Update();
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// This delay advances by Time.deltaTime, which Host scales by Time.timeScale, so at
        /// timeScale 0 it never fires; DOTween's own DelayedCall ignores the time scale by default.
        /// </summary>
        public static Tween DelayedCall(float delay, Action callback) => DOTween.Add(new Tween { duration = delay, onComplete = callback });
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, Action action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(object target, Func<float> from, float to, Action<float> set, float duration) =>
            DOTween.Add(new Tweener { target = target, duration = duration, begin = () => Lerp(from(), to, set) });

        static Action<float> Lerp(float from, float to, Action<float> set) => p => set(from + (to - from) * p);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            To(target, () => target.volume, endValue, v => target.volume = v, duration);

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration) =>
            To(target, () => target.fieldOfView, endValue, v => target.fieldOfView = v, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            To(target, () => target.position.y, endValue, v => target.position = new Vector3(target.position.x, v, target.position.z), duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            To(target, () => target.anchoredPosition.x, endValue, v => target.anchoredPosition.x = v, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            To(target, () => target.anchoredPosition.y, endValue, v => target.anchoredPosition.y = v, duration);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            DOTween.Add(new Tweener
            {
                target = target,
                duration = duration,
                begin = () =>
                {
                    Color c = target.color;
                    return p => target.color = new Color(c.r + (endValue.r - c.r) * p, c.g + (endValue.g - c.g) * p, c.b + (endValue.b - c.b) * p, c.a + (endValue.a - c.a) * p);
                },
            });
    }
}
