// Stand-in for DOTween's EaseFactory (DG.Tweening): a stop-motion ease that holds each value for a whole frame of the given rate.
namespace DG.Tweening
{
    public static class EaseFactory
    {
        public static EaseFunction StopMotion(int motionFps, Ease? ease = null)
        {
            Ease e = ease ?? DOTween.defaultEaseType;
            float frame = 1f / motionFps;
            return (time, duration, overshootOrAmplitude, period) =>
            {
                if (duration <= 0f) return 1f;
                float stepped = time < duration ? (float)System.Math.Floor(time / frame) * frame : duration;
                return EaseFunctions.Evaluate(e, stepped / duration);
            };
        }
    }
}
