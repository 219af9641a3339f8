// Stand-in for Unity's AnimatorOverrideController: an animator controller asset that swaps clips; here only a reference.
namespace UnityEngine
{
    public class AnimatorOverrideController : RuntimeAnimatorController { }
}
