// Stand-in for Unity's ForceMode2D: a force applied over a physics step or an impulse applied at once.
namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
}
