// Stand-in for DOTween's settings, control and shortcut extension methods (DG.Tweening): each shortcut is a DOTween.To
// on the target's real value, with the target set so that DOKill and DOTween.Kill(target) find it.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.customEase = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.customEase = curve; return t; }
        /// <summary>
        /// The overshoot is ignored in this stub; DOTween keeps it for the eases that take one,
        /// such as Back.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; return t; }
        /// <summary>
        /// Amplitude and period are dropped here; DOTween keeps them for the Elastic and Flash
        /// eases.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t) where T : Tween { t.autoKill = true; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.ignoreTimeScale = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.updateType = updateType; t.ignoreTimeScale = isIndependentUpdate; return t; }
        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween { t.easeFunction = customEase; t.customEase = null; return t; }
        /// <summary>Takes the settings held by a TweenParams (auto-kill, loops, ease, update type, step-complete callback).</summary>
        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween { tweenParams.ApplyTo(t); return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { t.onRewind = action; return t; }
        public static TweenerCore<T> From<T>(this TweenerCore<T> t) { t.SetFrom(false); return t; }
        public static TweenerCore<T> From<T>(this TweenerCore<T> t, bool isRelative) { t.SetFrom(isRelative); return t; }
        public static TweenerCore<T> From<T>(this TweenerCore<T> t, T fromValue, bool setImmediately = true, bool isRelative = false) { t.SetFrom(fromValue, setImmediately, isRelative); return t; }
        /// <summary>A colour tween from the current colour at the given alpha.</summary>
        public static TweenerCore<Color> From(this TweenerCore<Color> t, float fromAlphaValue, bool setImmediately = true, bool isRelative = false)
        {
            var c = t.CurrentValue; c.a = fromAlphaValue;
            t.SetFrom(c, setImmediately, isRelative);
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s.Append(t);
        public static Sequence Join(this Sequence s, Tween t) => s.Join(t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t);
        public static Sequence Prepend(this Sequence s, Tween t) => s.Prepend(t);
        public static Sequence AppendInterval(this Sequence s, float interval) => s.AppendInterval(interval);
        public static Sequence PrependInterval(this Sequence s, float interval) => s.PrependInterval(interval);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.AppendCallback(callback);
        public static Sequence PrependCallback(this Sequence s, TweenCallback callback) => s.PrependCallback(callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.AddCallback(atPosition, callback);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Complete();
            if (t.killed) return;
            t.killed = true;
            DOTween.Remove(t);
            if (t is Sequence s) foreach (var c in s.Children) if (!c.killed) { c.killed = true; }
            t.onKill?.Invoke();
        }
        public static void Complete(this Tween t) => t.Complete(true);
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null || t.killed || t.loops < 0) return;
            t.backwards = false;
            t.GotoPosition(t.Duration(), withCallbacks);
            if (!withCallbacks && t.autoKill && t.parent == null) t.Kill();
        }
        public static T Play<T>(this T t) where T : Tween { if (t != null) { t.playing = true; } return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        /// <summary>
        /// TogglePause, PlayForward, PlayBackwards and CompletedLoops have no null check here and
        /// throw on a null tween, where DOTween returns without throwing.
        /// </summary>
        public static void TogglePause(this Tween t) => t.playing = !t.playing;
        public static void PlayForward(this Tween t) { t.backwards = false; t.playing = true; }
        public static void PlayBackwards(this Tween t) { t.backwards = true; t.playing = true; }
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null || t.killed) return;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            t.isComplete = false; t.backwards = false;
            t.GotoPosition(0f, false);
            t.completedLoops = 0;
            t.elapsedDelay = includeDelay ? 0f : t.delay;
            t.playing = true;
        }
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || t.killed) return;
            t.isComplete = false;
            if (t.started) t.GotoPosition(0f, false);
            t.completedLoops = 0;
            t.elapsedDelay = includeDelay ? 0f : t.delay;
            t.playing = false;
            t.onRewind?.Invoke();
        }
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || t.killed) return;
            t.isComplete = false;
            t.GotoPosition(to, false);
            t.playing = andPlay;
        }
        public static bool IsActive(this Tween t) => t != null && !t.killed;
        public static bool IsBackwards(this Tween t) => t != null && t.backwards;
        public static int CompletedLoops(this Tween t) => t.completedLoops;
        /// <summary>Advances the tween by the given time whatever its update type; a paused tween stays where it is.</summary>
        public static void ManualUpdate(this Tween t, float deltaTime, float unscaledDeltaTime)
        {
            if (t == null || t.killed) return;
            t.Advance((t.ignoreTimeScale ? unscaledDeltaTime : deltaTime) * t.timeScale);
        }
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && t.playing;
        public static float Duration(this Tween t, bool includeLoops) => t.Duration(includeLoops);
        /// <summary>
        /// includeLoops is ignored in this stub; in DOTween, false gives only the time within the
        /// current loop.
        /// </summary>
        public static float Elapsed(this Tween t, bool includeLoops = true) => t.position;
        public static YieldInstruction WaitForCompletion(this Tween t) => new ConditionYield(() => !t.active || t.isComplete);
        public static CustomYieldInstruction WaitForCompletion(this Tween t, bool returnCustomYieldInstruction) => new WaitForCompletionYield(t);
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<T> On<T>(TweenerCore<T> t, object target) { t.target = target; return t; }

        /// <summary>
        /// The snapping flag is ignored by every shortcut in this stub that takes one; in DOTween,
        /// true rounds each tweened value to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3> DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => t.position, v => t.position = v, endValue, duration), t);
        /// <summary>
        /// DOMoveY and DOMoveZ here tween the whole position towards an end whose other axes are
        /// read at this call, so they overwrite any change to those axes while running; in DOTween
        /// only the named axis is tweened.
        /// </summary>
        public static TweenerCore<Vector3> DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => t.position, v => t.position = v, new Vector3(t.position.x, endValue, t.position.z), duration), t);
        public static TweenerCore<Vector3> DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => t.position, v => t.position = v, new Vector3(t.position.x, t.position.y, endValue), duration), t);
        public static TweenerCore<Vector3> DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => t.localPosition, v => t.localPosition = v, endValue, duration), t);
        public static TweenerCore<Vector3> DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => t.localPosition, v => t.localPosition = v, new Vector3(t.localPosition.x, endValue, t.localPosition.z), duration), t);
        public static TweenerCore<Vector3> DOScale(this Transform t, Vector3 endValue, float duration)
            => On(DOTween.To(() => t.localScale, v => t.localScale = v, endValue, duration), t);
        public static TweenerCore<Vector3> DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        /// <summary>
        /// Every mode but Fast tweens here to endValue as absolute Euler angles, so WorldAxisAdd
        /// and LocalAxisAdd don't add it to the current rotation as DOTween does.
        /// </summary>
        public static TweenerCore<Vector3> DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var start = t.eulerAngles;
            var target = mode == RotateMode.Fast ? start + new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z)) : endValue;
            Vector3 cur = start;
            return On(DOTween.To(() => cur, v => { cur = v; t.eulerAngles = v; }, target, duration), t);
        }
        public static TweenerCore<Vector3> DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var start = t.localEulerAngles;
            var target = mode == RotateMode.Fast ? start + new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z)) : endValue;
            Vector3 cur = start;
            return On(DOTween.To(() => cur, v => { cur = v; t.localEulerAngles = v; }, target, duration), t);
        }
        public static TweenerCore<Quaternion> DORotateQuaternion(this Transform t, Quaternion endValue, float duration)
            => On(DOTween.To(() => t.rotation, v => t.rotation = v, endValue, duration), t);
        /// <summary>
        /// Elasticity is ignored in this stub, where the scale swings along a sine that shrinks
        /// linearly to zero; in DOTween it sets how far the punch goes back past the starting
        /// scale.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var baseScale = t.localScale;
            float p = 0f;
            var tw = DOTween.To(() => p, x => { p = x; t.localScale = baseScale + punch * (Mathf.Sin(x * Mathf.PI * vibrato * 0.5f) * (1f - x)); }, 1f, duration).SetEase(Ease.Linear);
            tw.target = t;
            tw.onComplete += () => t.localScale = baseScale;
            return tw;
        }
        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);
        public static int DOKill(this Material m, bool complete = false) => DOTween.Kill(m, complete);

        public static TweenerCore<float> DOOrthoSize(this Camera c, float endValue, float duration)
            => On(DOTween.To(() => c.orthographicSize, v => c.orthographicSize = v, endValue, duration), c);
        public static TweenerCore<float> DOFade(this AudioSource a, float endValue, float duration)
            => On(DOTween.To(() => a.volume, v => a.volume = v, endValue, duration), a);
        public static TweenerCore<Color> DOColor(this Material m, Color endValue, float duration)
            => On(DOTween.To(() => m.color, v => m.color = v, endValue, duration), m);
        public static TweenerCore<Color> DOColor(this Material m, Color endValue, string property, float duration)
            => On(DOTween.To(() => m.GetColor(property), v => m.SetColor(property, v), endValue, duration), m);
        public static TweenerCore<Color> DOFade(this Material m, float endValue, float duration)
            => On(DOTween.To(() => m.color, v => m.color = v, new Color(m.color.r, m.color.g, m.color.b, endValue), duration), m);
        public static TweenerCore<float> DOFloat(this Material m, float endValue, string property, float duration)
            => On(DOTween.To(() => m.GetFloat(property), v => m.SetFloat(property, v), endValue, duration), m);
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color> DOFade(this SpriteRenderer sr, float endValue, float duration)
        {
            var t = DOTween.To(() => sr.color, v => sr.color = v, new Color(sr.color.r, sr.color.g, sr.color.b, endValue), duration); t.target = sr; return t;
        }
        public static TweenerCore<Color> DOColor(this SpriteRenderer sr, Color endValue, float duration)
        {
            var t = DOTween.To(() => sr.color, v => sr.color = v, endValue, duration); t.target = sr; return t;
        }
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float> DOFade(this CanvasGroup cg, float endValue, float duration)
        {
            var t = DOTween.To(() => cg.alpha, v => cg.alpha = v, endValue, duration); t.target = cg; return t;
        }
        public static TweenerCore<Color> DOFade(this Graphic g, float endValue, float duration)
        {
            var t = DOTween.To(() => g.color, v => g.color = v, new Color(g.color.r, g.color.g, g.color.b, endValue), duration); t.target = g; return t;
        }
        public static TweenerCore<Color> DOColor(this Graphic g, Color endValue, float duration)
        {
            var t = DOTween.To(() => g.color, v => g.color = v, endValue, duration); t.target = g; return t;
        }
        public static TweenerCore<float> DOFillAmount(this Image image, float endValue, float duration)
        {
            var t = DOTween.To(() => image.fillAmount, v => image.fillAmount = v, endValue, duration); t.target = image; return t;
        }
        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform rt, Vector2 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => rt.anchoredPosition, v => rt.anchoredPosition = v, endValue, duration); t.target = rt; return t;
        }
        public static TweenerCore<Vector2> DOAnchorPosX(this RectTransform rt, float endValue, float duration, bool snapping = false)
            => rt.DOAnchorPos(new Vector2(endValue, rt.anchoredPosition.y), duration);
        public static TweenerCore<Vector2> DOAnchorPosY(this RectTransform rt, float endValue, float duration, bool snapping = false)
            => rt.DOAnchorPos(new Vector2(rt.anchoredPosition.x, endValue), duration);
        public static TweenerCore<float> DOHorizontalNormalizedPos(this ScrollRect sr, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => sr.horizontalNormalizedPosition, v => sr.horizontalNormalizedPosition = v, endValue, duration); t.target = sr; return t;
        }
    }
}
