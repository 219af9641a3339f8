// Stand-in for DOTween's TweenParams (DG.Tweening): a set of tween settings kept to be applied to tweens with SetAs.
namespace DG.Tweening
{
    public class TweenParams
    {
        bool? autoKill;
        int? loops;
        LoopType loopType = LoopType.Restart;
        Ease? ease;
        EaseFunction easeFunction;
        UpdateType? updateType;
        bool isIndependentUpdate;
        TweenCallback onStepComplete;

        public TweenParams SetAutoKill(bool autoKillOnCompletion = true) { autoKill = autoKillOnCompletion; return this; }
        public TweenParams SetLoops(int loops, LoopType? loopType = null) { this.loops = loops; if (loopType.HasValue) this.loopType = loopType.Value; return this; }
        /// <summary>
        /// The overshoot and period arguments are ignored here, whereas DOTween's TweenParams keeps
        /// them and applies them to the tween's ease.
        /// </summary>
        public TweenParams SetEase(Ease ease, float? overshootOrAmplitude = null, float? period = null) { this.ease = ease; easeFunction = null; return this; }
        public TweenParams SetEase(EaseFunction customEase) { easeFunction = customEase; ease = null; return this; }
        public TweenParams SetUpdate(UpdateType updateType, bool isIndependentUpdate = false) { this.updateType = updateType; this.isIndependentUpdate = isIndependentUpdate; return this; }
        public TweenParams OnStepComplete(TweenCallback action) { onStepComplete = action; return this; }

        internal void ApplyTo(Tween t)
        {
            if (autoKill.HasValue) t.autoKill = autoKill.Value;
            if (loops.HasValue) t.SetLoops(loops.Value, loopType);
            if (ease.HasValue) t.SetEase(ease.Value);
            if (easeFunction != null) t.SetEase(easeFunction);
            if (updateType.HasValue) t.SetUpdate(updateType.Value, isIndependentUpdate);
            if (onStepComplete != null) t.onStepComplete = onStepComplete;
        }
    }
}
