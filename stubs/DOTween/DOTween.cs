// Stand-in for DOTween (DG.Tweening): tweens stepped every frame by a ticker on UnityEngine.Engine.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// This stub has only these six eases, while DOTween's Ease enum has many more, such as InSine
    /// or OutElastic.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutQuad, OutBack, InOutBack, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D, Sidescroller2D }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed, waited, overshoot = 1.70158f;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, autoKill = true, started, active = true, playing = true, complete;
        internal TweenCallback onComplete, onUpdate;
        internal Action begin;
        internal Action<float> apply;

        internal void Step(float dt)
        {
            if (!playing) return;
            if (target is UnityEngine.Object o && o == null)
            {
                active = false;
                return;
            }
            if (waited < delay)
            {
                waited += dt;
                if (waited < delay) return;
                dt = waited - delay;
            }
            Goto(elapsed + dt);
        }

        // Applies the value at `time` (all loops); on the end: OnComplete once, removed unless autoKill is off.
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                begin();
            }
            elapsed = time;
            bool done = duration <= 0f || loops >= 0 && time >= duration * loops;
            int k = done ? Math.Max(loops, 1) - 1 : (int)(time / duration);
            float t = done ? 1f : time / duration - k;
            if (loopType == LoopType.Yoyo && k % 2 == 1) t = 1f - t;
            apply(Evaluate(t));
            onUpdate?.Invoke();
            if (!done) return;
            complete = true;
            playing = false;
            if (autoKill) active = false;
            onComplete?.Invoke();
        }

        internal void Reset(bool play)
        {
            elapsed = waited = 0f;
            complete = false;
            playing = play;
            if (started) apply(0f);
        }

        private float Evaluate(float t)
        {
            float s = overshoot;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBack: return (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t * ((s + 1f) * t - s);
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                default: return Bounce(t);
            }
        }

        private static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
    }

    internal sealed class TweenWait : CustomYieldInstruction
    {
        private readonly Tween _tween;
        public TweenWait(Tween tween) => _tween = tween;
        public override bool keepWaiting => _tween.active && !_tween.complete;
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Tickers.Add((dt, unscaledDt) =>
            {
                foreach (var t in Tweens.ToArray())
                {
                    // Every tween advances by the scaled delta and unscaledDt is not used. DOTween
                    // also defaults to scaled time but lets SetUpdate switch a tween to unscaled
                    // time; this stub has no SetUpdate, so a Time.timeScale of 0 freezes all
                    // tweens here.
                    if (t.active) t.Step(dt);
                }
                Tweens.RemoveAll(t => !t.active);
            });
            Engine.Resetters.Add(() =>
            {
                foreach (var t in Tweens) t.active = false;
                Tweens.Clear();
            });
        }

        // A tween whose start value is read on its first update; `apply` gets the eased position (0..1).
        internal static Tweener Add(object target, float duration, Action begin, Action<float> apply)
        {
            var tw = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            Tweens.Add(tw);
            return tw;
        }

        private static Tweener Value<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            T a = default, b = default;
            Tweener tw = null;
            tw = Add(target, duration, () =>
            {
                a = getter();
                b = tw.relative ? add(a, endValue) : endValue;
            }, p => setter(lerp(a, b, p)));
            return tw;
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Value(target, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);

        internal static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Value(target, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Float(null, getter, setter, endValue, duration);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Value(null, getter, setter, endValue, duration, (a, b, p) => (int)Math.Round(a + (b - a) * p), (a, b) => a + b);

        /// <summary>
        /// Tweens are matched by target reference only. DOTween's Kill and Complete also accept an
        /// id set with SetId, which this stub does not have.
        /// </summary>
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (var t in Tweens.ToArray())
            {
                if (!t.active || t.target != target) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        public static int Complete(object target)
        {
            int n = 0;
            foreach (var t in Tweens.ToArray())
            {
                if (!t.active || t.complete || t.target != target) continue;
                t.Complete();
                n++;
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active) return;
            if (complete) t.Complete();
            t.active = false;
        }

        public static void Complete(this Tween t)
        {
            if (t.active && !t.complete && t.loops >= 0) t.Goto(t.duration * t.loops);
        }

        public static void Play(this Tween t) => t.playing = t.active && !t.complete;
        public static void Restart(this Tween t) => t.Reset(true);
        public static void Rewind(this Tween t) => t.Reset(false);
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => DOTween.Vector(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
            => DOTween.Vector(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
            => DOTween.Float(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
            => DOTween.Float(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
            => DOTween.Float(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, duration);

        public static Tweener DOPitch(this AudioSource s, float endValue, float duration)
            => DOTween.Float(s, () => s.pitch, p => s.pitch = p, endValue, duration);

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
            => DOTween.Float(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), endValue, duration);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
            => DOTween.Float(r, () => r.color.a, a => r.color = new Color(r.color.r, r.color.g, r.color.b, a), endValue, duration);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
            => DOTween.Float(g, () => g.alpha, a => g.alpha = a, endValue, duration);

        // Decaying oscillation towards punch (backwards scaled by elasticity), ending at the start scale.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var start = Vector3.zero;
            return DOTween.Add(t, duration, () => start = t.localScale, p =>
            {
                float w = MathF.Sin(p * vibrato * MathF.PI) * (1f - p);
                t.localScale = start + punch * (w < 0f ? w * elasticity : w);
            });
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration)
        {
            var done = Vector3.zero;
            return DOTween.Vector(t, () => done, v =>
            {
                t.localPosition += v - done;
                done = v;
            }, byValue, duration);
        }

        public static Tweener DOBlendableRotateBy(this Transform t, Vector3 byValue, float duration)
        {
            var done = Vector3.zero;
            return DOTween.Vector(t, () => done, v =>
            {
                t.rotation = Quaternion.Euler(v - done) * t.rotation;
                done = v;
            }, byValue, duration);
        }

        // Moves from the current position through the points, at constant speed along the (sampled) path.
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            var pts = new List<Vector3>();
            var dist = new List<float>();
            return DOTween.Add(t, duration, () =>
            {
                var w = new List<Vector3> { t.position };
                w.AddRange(path);
                int n = w.Count, res = pathType == PathType.Linear ? 1 : Math.Max(resolution, 1);
                pts.Add(w[0]);
                dist.Add(0f);
                for (int i = 0; i < n - 1; i++)
                {
                    for (int j = 1; j <= res; j++)
                    {
                        var p = pathType == PathType.Linear ? w[i + 1]
                            : CatmullRom(w[Math.Max(i - 1, 0)], w[i], w[i + 1], w[Math.Min(i + 2, n - 1)], (float)j / res);
                        dist.Add(dist[dist.Count - 1] + (p - pts[pts.Count - 1]).magnitude);
                        pts.Add(p);
                    }
                }
            }, p =>
            {
                float d = p * dist[dist.Count - 1];
                int i = 1;
                while (i < pts.Count - 1 && dist[i] < d) i++;
                float seg = dist[i] - dist[i - 1];
                t.position = pts[i - 1] + (pts[i] - pts[i - 1]) * (seg > 0f ? (d - dist[i - 1]) / seg : 1f);
            });
        }

        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
            => 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target) => DOTween.Complete(target);
    }
}
