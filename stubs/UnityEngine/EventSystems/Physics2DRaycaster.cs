// Stand-in for Unity's Physics2DRaycaster: the camera component that lets pointer events hit 2-D colliders; the code only
// switches it on and off.
namespace UnityEngine.EventSystems
{
    public class Physics2DRaycaster : UIBehaviour { }
}
