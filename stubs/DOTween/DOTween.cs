// Stand-in for DOTween (DG.Tweening), which no registry serves: tweens on transforms, rect
// transforms and graphics that advance with the frames, end exactly on their end value, run
// OnComplete then, loop (Restart, Yoyo, Incremental; -1 until killed) and stop on DOKill or when
// their target is destroyed. Every ease is linear. Written for this project from the calls the
// game makes.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, Flash }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal int loops = 1;
        internal int loopsDone;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal bool killed;
        internal Func<object> getStart;
        internal Action<object, object, float> apply;
        internal Func<object, object, object> increment;
        internal object start;
        internal object end;
        bool begun;

        /// <summary>Advances the tween; true once it has ended.</summary>
        internal bool Advance(float deltaTime)
        {
            if (killed || target == null) return true;
            if (!begun) { begun = true; start = getStart(); }
            elapsed += deltaTime;
            while (duration <= 0 || elapsed >= duration)
            {
                loopsDone++;
                bool backwards = loopType == LoopType.Yoyo && loopsDone % 2 == 0;
                if (loops >= 0 && loopsDone >= loops)
                {
                    apply(start, end, backwards ? 0 : 1);
                    killed = true;
                    if (onComplete != null) Engine.Run(() => onComplete());
                    return true;
                }
                elapsed = duration <= 0 ? 0 : elapsed - duration;
                if (loopType == LoopType.Incremental)
                {
                    var step = increment(start, end);
                    start = end;
                    end = step;
                }
                if (duration <= 0) break;
            }
            float t = EaseManager.Evaluate(ease, elapsed, duration);
            bool back = loopType == LoopType.Yoyo && loopsDone % 2 == 1;
            apply(start, end, back ? 1 - t : t);
            return false;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<T, T, TOptions> Make<T, TOptions>(UnityEngine.Object target, Func<T> get, Action<T> set, T endValue,
            float duration, Func<T, T, float, T> lerp, Func<T, T, T> increment) where TOptions : struct
        {
            var tween = new TweenerCore<T, T, TOptions>
            {
                target = target,
                duration = duration,
                getStart = () => get(),
                end = endValue,
                apply = (a, b, t) => set(lerp((T)a, (T)b, t)),
                increment = (a, b) => increment((T)a, (T)b),
            };
            DOTweenComponent.Add(tween);
            return tween;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.Lerp(a, b, t);
        static Vector3 Step(Vector3 a, Vector3 b) => b + (b - a);

        static TweenerCore<Vector3, Vector3, VectorOptions> Move(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            Make<Vector3, VectorOptions>(target, get, set, end, duration, Lerp, Step);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
            Move(target, () => target.position, v => target.position = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Move(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Move(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0, 0), duration).Axis(target, 0);

        /// <summary>
        /// The snapping flag is ignored here, so values stay fractional, unlike DOTween, where true
        /// rounds each tweened value to a whole number.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Move(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), duration).Axis(target, 1);

        /// <summary>Only one axis moves: the end keeps the others at their start values.</summary>
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(this TweenerCore<Vector3, Vector3, VectorOptions> tween, Transform target, int axis)
        {
            float value = axis == 0 ? ((Vector3)tween.end).x : ((Vector3)tween.end).y;
            tween.getStart = () =>
            {
                var start = target.localPosition;
                tween.end = axis == 0 ? new Vector3(value, start.y, start.z) : new Vector3(start.x, value, start.z);
                return start;
            };
            return tween;
        }

        /// <summary>
        /// The rotate mode is ignored and each Euler angle is lerped on its own, so 350 to 10
        /// degrees turns back through 180; DOTween's Fast mode takes the shortest way instead, here
        /// 20 degrees.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Move(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            Move(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);

        /// <summary>
        /// As in DOLocalMoveY, the snapping flag has no effect here, while DOTween rounds the
        /// values when it is true.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Make<Vector2, VectorOptions>(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, (a, b, t) => Lerp(a, b, t), (a, b) => Step(a, b));

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            Make<Vector2, VectorOptions>(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, (a, b, t) => Lerp(a, b, t), (a, b) => Step(a, b));

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            Make<Color, ColorOptions>(target, () => target.color, c => target.color = c, new Color(0, 0, 0, endValue), duration,
                (a, b, t) => new Color(a.r, a.g, a.b, a.a + (b.a - a.a) * t), (a, b) => new Color(a.r, a.g, a.b, b.a + (b.a - a.a)));

        /// <summary>Stops every tween of this target where it stands.</summary>
        public static int DOKill(this Component target) => DOTweenComponent.Kill(target);
    }

    /// <summary>The hidden object whose Update advances every tween, as DOTween's own does.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null) instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            instance.tweens.Add(tween);
        }

        internal static int Kill(UnityEngine.Object target)
        {
            if (instance == null) return 0;
            int count = 0;
            foreach (var tween in instance.tweens)
                if (!tween.killed && tween.target == target) { tween.killed = true; count++; }
            return count;
        }

        void Update()
        {
            foreach (var tween in tweens.ToArray())
                if (tween.Advance(Time.deltaTime)) tweens.Remove(tween);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tween where TPlugOptions : struct { }
}

namespace DG.Tweening.Core.Easing
{
    /// <summary>
    /// The ease argument never changes the progress here, even for Ease.Flash, unlike DOTween,
    /// which shapes progress by the ease and gives new tweens OutQuad by default.
    /// </summary>
    public static class EaseManager
    {
        /// <summary>The eased share of the way; every ease is linear here.</summary>
        public static float Evaluate(Ease ease, float time, float duration) => duration <= 0 ? 1 : Mathf.Clamp01(time / duration);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct ColorOptions { }
}
