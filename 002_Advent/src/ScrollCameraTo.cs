using UnityEngine;
using DG.Tweening;
 
public class ScrollCameraTo : MonoBehaviour
 
{
     public Camera MyCamera;
     public Vector3 Pos;
     public float Duration;
     public void ScrollCamera()
     {
          // Stops earlier camera tweens so a new scroll doesn't fight an unfinished one.
          MyCamera.DOKill();
          MyCamera.transform.DOMove(Pos, Duration).SetEase(Ease.InOutCubic);
          // Zoom always ends at orthographic size 5.4, whatever Pos is.
          MyCamera.DOOrthoSize(5.4f, Duration);
 
     }
     void OnDestroy()
     {
          MyCamera.DOKill(); // in the event that our object gets destroyed, make sure to kill any tweens
     }
}
