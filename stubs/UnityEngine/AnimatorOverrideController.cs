// Stand-in for Unity's AnimatorOverrideController: an animator controller asset that swaps clips; here only a reference.
namespace UnityEngine
{
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly System.Collections.Generic.Dictionary<string, AnimationClip> overrides = new System.Collections.Generic.Dictionary<string, AnimationClip>();

        /// <summary>The clip that replaces the named original clip (null when none does).</summary>
        public AnimationClip this[string name]
        {
            get => overrides.TryGetValue(name, out var c) ? c : null;
            set => overrides[name] = value;
        }
    }
}
