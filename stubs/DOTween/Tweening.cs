// Stand-in for DOTween (DG.Tweening): tweens and sequences advance with the stand-in's frame loop over their duration
// (delay, ease, loops, relative/from), set their targets' values and call OnStart/OnUpdate/OnStepComplete/OnComplete/OnKill in order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
    public delegate void DOSetter<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public abstract class Tween
    {
        public object target;
        public object id;
        public float timeScale = 1f;
        public TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill, onRewind;
        internal float delay, elapsedDelay, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = DOTween.defaultEaseType;
        internal AnimationCurve customEase;
        internal bool autoKill = DOTween.defaultAutoKill, ignoreTimeScale, isRelative, isFrom, playing = true, started, backwards, killed, isComplete;
        internal Sequence parent;
        internal UpdateType updateType = UpdateType.Normal;
        internal EaseFunction easeFunction;
        public bool isBackwards => backwards;

        public abstract float Duration(bool includeLoops = true);
        internal float LoopDuration => Duration(false);
        public bool active => !killed;
        protected internal abstract void Startup();
        protected internal abstract void Apply(float loopPosition, int loopIndex);

        internal float Eased(float t)
        {
            if (customEase != null) return customEase.Evaluate(t);
            // A custom ease function always receives 0 for overshoot and period here, whereas
            // DOTween passes the tween's own overshoot and period values.
            if (easeFunction != null) return easeFunction(t * LoopDuration, LoopDuration, 0f, 0f);
            return EaseFunctions.Evaluate(ease, t);
        }

        /// <summary>Moves to an absolute position (including loops), firing the callbacks that crossing it implies.</summary>
        internal void GotoPosition(float pos, bool fireCallbacks)
        {
            if (killed) return;
            if (!started) { started = true; Startup(); if (fireCallbacks) onStart?.Invoke(); }
            float loopDur = LoopDuration;
            float total = loops < 0 ? float.PositiveInfinity : loopDur * loops;
            pos = Mathf.Clamp(pos, 0f, total);
            int prevLoops = completedLoops;
            int loopIndex = loopDur <= 0f ? (loops < 0 ? 0 : loops - 1) : Math.Min((int)(pos / loopDur), loops < 0 ? int.MaxValue : loops - 1);
            float inLoop = loopDur <= 0f ? loopDur : pos - loopIndex * loopDur;
            position = pos;
            completedLoops = loopDur <= 0f ? (pos >= total ? loops : 0) : (int)(pos / loopDur);
            Apply(inLoop, loopIndex);
            if (fireCallbacks)
            {
                onUpdate?.Invoke();
                for (int i = prevLoops; i < completedLoops && !killed; i++) onStepComplete?.Invoke();
            }
            bool complete = pos >= total && !backwards;
            if (complete && !isComplete)
            {
                isComplete = true;
                if (fireCallbacks) onComplete?.Invoke();
                if (autoKill && parent == null) this.Kill();
            }
            else if (!complete) isComplete = pos >= total;
        }

        internal void Advance(float dt)
        {
            if (!playing || killed) return;
            if (elapsedDelay < delay && !backwards)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
            }
            if (!started) onPlay?.Invoke();
            float next = backwards ? position - dt : position + dt;
            if (backwards && next <= 0f) { GotoPosition(0f, true); playing = false; onRewind?.Invoke(); return; }
            GotoPosition(next, true);
            if (isComplete && !killed) playing = false;
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T endParam, startValue, endValue, fromValue;
        bool hasFromValue;
        readonly float duration;
        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; endParam = end; this.duration = duration; this.lerp = lerp; this.add = add;
        }
        public override float Duration(bool includeLoops = true) => includeLoops ? (loops < 0 ? float.PositiveInfinity : duration * loops) : duration;
        protected internal override void Startup()
        {
            var current = getter();
            var end = isRelative && add != null ? add(current, endParam) : endParam;
            if (hasFromValue) { startValue = isRelative && add != null ? add(current, fromValue) : fromValue; endValue = end; setter(startValue); }
            else if (isFrom) { startValue = end; endValue = current; setter(startValue); }
            else { startValue = current; endValue = end; }
        }
        internal T CurrentValue => getter();
        /// <summary>From a given value to the tween's end value; setImmediately applies the start value now.</summary>
        internal void SetFrom(T from, bool setImmediately, bool relative)
        {
            hasFromValue = true; fromValue = from; isRelative = relative;
            if (setImmediately && !started) { started = true; Startup(); }
        }
        internal void SetFrom(bool relative)
        {
            isFrom = true; isRelative = relative;
            if (!started) { started = true; Startup(); }
        }
        protected internal override void Apply(float loopPosition, int loopIndex)
        {
            float t = duration <= 0f ? 1f : Mathf.Clamp01(loopPosition / duration);
            // Only Yoyo changes the eased value here; Incremental loops replay the same
            // start-to-end span on every loop, whereas DOTween shifts the values by the full
            // change on each loop.
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;
            setter(lerp(startValue, endValue, Eased(t)));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float lastAppendStart;
        internal Sequence() { ease = Ease.Linear; }
        float InnerDuration => items.Count == 0 ? 0f : items.Max(i => i.at + (i.tween != null ? i.tween.Duration() : 0f));
        public override float Duration(bool includeLoops = true) => includeLoops ? (loops < 0 ? float.PositiveInfinity : InnerDuration * loops) : InnerDuration;
        protected internal override void Startup() { }

        internal Sequence Add(float at, Tween t)
        {
            if (t != null) { DOTween.Detach(t); t.parent = this; t.playing = true; t.delay = 0f; }
            items.Add((at, t, null));
            return this;
        }
        internal Sequence AddCallback(float at, TweenCallback cb) { items.Add((at, null, cb)); return this; }
        internal Sequence Append(Tween t) { float end = InnerDuration; lastAppendStart = end; float d = t?.delay ?? 0f; return Add(end + d, t); }
        internal Sequence Join(Tween t) { float d = t?.delay ?? 0f; return Add(lastAppendStart + d, t); }
        internal Sequence Prepend(Tween t)
        {
            float d = t.Duration() + t.delay;
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + d, items[i].tween, items[i].callback);
            return Add(t.delay, t);
        }
        internal Sequence AppendInterval(float interval) { items.Add((InnerDuration + interval, null, null)); return this; }
        internal Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + interval, items[i].tween, items[i].callback);
            return this;
        }
        internal Sequence AppendCallback(TweenCallback cb) => AddCallback(InnerDuration, cb);
        internal Sequence PrependCallback(TweenCallback cb) => AddCallback(0f, cb);
        internal IEnumerable<Tween> Children => items.Where(i => i.tween != null).Select(i => i.tween);

        float lastLocal = -1f;
        int lastLoop;
        protected internal override void Apply(float loopPosition, int loopIndex)
        {
            // The sequence's own ease and an Incremental loop type have no effect on the local
            // time here, whereas DOTween eases a whole sequence's timeline when an ease is set on
            // it.
            float local = loopType == LoopType.Yoyo && loopIndex % 2 == 1 ? InnerDuration - loopPosition : loopPosition;
            if (loopIndex != lastLoop) { lastLocal = -1f; lastLoop = loopIndex; }
            bool forward = local >= lastLocal;
            foreach (var (at, tween, callback) in forward ? items.OrderBy(i => i.at).ToList() : items.OrderByDescending(i => i.at).ToList())
            {
                if (callback != null)
                {
                    if (forward && at > lastLocal && at <= local || (forward && at == 0f && lastLocal < 0f)) callback();
                    continue;
                }
                if (tween == null || tween.killed) continue;
                if (local >= at || tween.started) tween.GotoPosition(Mathf.Max(0f, local - at), true);
            }
            lastLocal = local;
        }
    }

    public sealed class WaitForCompletionYield : CustomYieldInstruction
    {
        readonly Tween t;
        internal WaitForCompletionYield(Tween t) { this.t = t; }
        public override bool keepWaiting => t.active && !t.isComplete;
    }

    public interface IDOTweenInit { IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity); }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        public static float timeScale = 1f;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;
        static bool hooked;

        sealed class Init_ : IDOTweenInit { public IDOTweenInit SetCapacity(int a, int b) => this; }
        /// <summary>
        /// Init here only hooks the frame loop: its three arguments are ignored, and SetCapacity
        /// and SetTweensCapacity do nothing. DOTween uses these to set recycling, safe mode,
        /// logging and pool sizes.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { Hook(); return new Init_(); }
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            StandIn.OnFrame += Update;
            StandIn.OnReset += () => { running.Clear(); timeScale = 1f; };
        }
        internal static T Track<T>(T t) where T : Tween { Hook(); running.Add(t); return t; }
        internal static void Detach(Tween t) => running.Remove(t);
        internal static void Remove(Tween t) => running.Remove(t);
        static void Update()
        {
            foreach (var t in running.ToArray())
            {
                if (t.killed) { running.Remove(t); continue; }
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(); continue; }
                if (t.updateType == UpdateType.Manual) continue;
                // Late and Fixed tweens advance in this same per-frame pass with Time.deltaTime
                // here, whereas DOTween advances them in LateUpdate and FixedUpdate.
                float dt = (t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale * t.timeScale;
                try { t.Advance(dt); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
        }

        public static Sequence Sequence() => Track(new Sequence());
        public static Sequence Sequence(object target) { var s = Sequence(); s.target = target; return s; }
        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Track(new TweenerCore<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b));
        public static TweenerCore<int> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Track(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => Mathf.RoundToInt(Mathf.LerpUnclamped(a, b, t)), (a, b) => a + b));
        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Track(new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b));
        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Track(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b));
        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Track(new TweenerCore<Color>(getter, setter, endValue, duration, Color.LerpUnclamped, (a, b) => a + b));
        public static TweenerCore<Quaternion> To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Quaternion endValue, float duration)
            => Track(new TweenerCore<Quaternion>(getter, setter, endValue, duration, (a, b, t) => Quaternion.Slerp(a, b, t), (a, b) => a * b));
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        static IEnumerable<Tween> Matching(object targetOrId)
            => running.Where(t => !t.killed && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))).ToArray();
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in Matching(targetOrId)) { t.Kill(complete); n++; }
            return n;
        }
        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in running.ToArray()) { t.Kill(complete); n++; }
            return n;
        }
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in Matching(targetOrId)) { t.Complete(withCallbacks); n++; }
            return n;
        }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
            => Matching(targetOrId).Any(t => !alsoCheckIfIsPlaying || t.playing);
        public static int Pause(object targetOrId) { int n = 0; foreach (var t in Matching(targetOrId)) { t.playing = false; n++; } return n; }
        public static int Play(object targetOrId) { int n = 0; foreach (var t in Matching(targetOrId)) { t.playing = true; n++; } return n; }
    }

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    internal static class EaseFunctions
    {
        const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f, c4 = 2f * Mathf.PI / 3f, c5 = 2f * Mathf.PI / 4.5f;
        static float OutBounce(float x)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (x < 1f / d1) return n1 * x * x;
            if (x < 2f / d1) return n1 * (x -= 1.5f / d1) * x + 0.75f;
            if (x < 2.5f / d1) return n1 * (x -= 2.25f / d1) * x + 0.9375f;
            return n1 * (x -= 2.625f / d1) * x + 0.984375f;
        }
        internal static float Evaluate(Ease e, float x)
        {
            switch (e)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - Mathf.Cos(x * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(x * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * x) - 1f) / 2f;
                case Ease.InQuad: return x * x;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - x) * (1f - x);
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - Mathf.Pow(-2f * x + 2f, 2f) / 2f;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - x, 3f);
                case Ease.InOutCubic: return x < 0.5f ? 4f * x * x * x : 1f - Mathf.Pow(-2f * x + 2f, 3f) / 2f;
                case Ease.InQuart: return x * x * x * x;
                case Ease.OutQuart: return 1f - Mathf.Pow(1f - x, 4f);
                case Ease.InOutQuart: return x < 0.5f ? 8f * x * x * x * x : 1f - Mathf.Pow(-2f * x + 2f, 4f) / 2f;
                case Ease.InQuint: return x * x * x * x * x;
                case Ease.OutQuint: return 1f - Mathf.Pow(1f - x, 5f);
                case Ease.InOutQuint: return x < 0.5f ? 16f * x * x * x * x * x : 1f - Mathf.Pow(-2f * x + 2f, 5f) / 2f;
                case Ease.InExpo: return x == 0f ? 0f : Mathf.Pow(2f, 10f * x - 10f);
                case Ease.OutExpo: return x == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * x);
                case Ease.InOutExpo: return x == 0f ? 0f : x == 1f ? 1f : x < 0.5f ? Mathf.Pow(2f, 20f * x - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * x + 10f)) / 2f;
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - x * x);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (x - 1f) * (x - 1f));
                case Ease.InOutCirc: return x < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * x * x)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(-2f * x + 2f, 2f)) + 1f) / 2f;
                // The Back and Elastic eases use fixed constants for overshoot and period here,
                // whereas DOTween takes both from each tween's settings.
                case Ease.InBack: return c3 * x * x * x - c1 * x * x;
                case Ease.OutBack: return 1f + c3 * Mathf.Pow(x - 1f, 3f) + c1 * Mathf.Pow(x - 1f, 2f);
                case Ease.InOutBack: return x < 0.5f ? Mathf.Pow(2f * x, 2f) * ((c2 + 1f) * 2f * x - c2) / 2f : (Mathf.Pow(2f * x - 2f, 2f) * ((c2 + 1f) * (x * 2f - 2f) + c2) + 2f) / 2f;
                case Ease.InElastic: return x == 0f ? 0f : x == 1f ? 1f : -Mathf.Pow(2f, 10f * x - 10f) * Mathf.Sin((x * 10f - 10.75f) * c4);
                case Ease.OutElastic: return x == 0f ? 0f : x == 1f ? 1f : Mathf.Pow(2f, -10f * x) * Mathf.Sin((x * 10f - 0.75f) * c4) + 1f;
                case Ease.InOutElastic: return x == 0f ? 0f : x == 1f ? 1f : x < 0.5f ? -(Mathf.Pow(2f, 20f * x - 10f) * Mathf.Sin((20f * x - 11.125f) * c5)) / 2f : Mathf.Pow(2f, -20f * x + 10f) * Mathf.Sin((20f * x - 11.125f) * c5) / 2f + 1f;
                case Ease.InBounce: return 1f - OutBounce(1f - x);
                case Ease.OutBounce: return OutBounce(x);
                case Ease.InOutBounce: return x < 0.5f ? (1f - OutBounce(1f - 2f * x)) / 2f : (1f + OutBounce(2f * x - 1f)) / 2f;
                case Ease.INTERNAL_Zero: return x < 1f ? 0f : 1f;
                // Flash, InFlash, OutFlash and InOutFlash land here and play as Linear, whereas
                // DOTween gives them a flashing curve.
                default: return x;
            }
        }
    }
}
