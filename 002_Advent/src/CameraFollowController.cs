/*
 * Keeps an orthographic camera trailing its target and tweens its size between two zoom levels
 * with DOTween. Start caches the camera and snaps it to the target, Update eases it toward the
 * target each frame, and both zoom methods cancel any running size tween before starting a new
 * one.
 */
using UnityEngine;
using DG.Tweening;
public class CameraFollowController : MonoBehaviour
{

    public Transform target;
    public float speed = 5.0f;
    public float zoomInSpeed = 1.0f;
    public float zoomOutSpeed = 1.0f;
    public float outSize;
    public float inSize;
    public Camera cam;
    public DG.Tweening.Ease easeType;
    public float easeAmplitude = 1.0f;
    public float easePeriod = 1.0f;

    void Start()
    {
        cam = GetComponent<Camera>();
        ResetPosition();
    }

    public void ResetPosition()
    {
        cam.DOKill();
        // z is fixed at -10 here and in Update, so following the target never copies the target's
        // depth.
        transform.position = new Vector3(target.position.x, target.position.y, -10.0f);
        cam.orthographicSize = outSize;
    }

    // Update is called once per frame
    void Update()
    {
        if (target != null)
        {
            // Each frame covers a fraction of the remaining gap (at speed 5 and 60 fps, about
            // 0.083 of it), so the camera slows as it nears the target.
            var newPos = Vector3.Lerp(transform.position, target.position, Time.deltaTime * speed);
            newPos.z = -10.0f;
            transform.position = newPos;
        }
    }

    public void AnimateCameraSizeOut()
    {
        cam.DOKill();
        // DOOrthoSize takes a duration in seconds as its second argument, so a larger zoom speed
        // value gives a slower zoom.
        cam.DOOrthoSize(outSize, zoomOutSpeed).SetEase(easeType, easeAmplitude, easePeriod);
    }

    public void AnimateCameraSizeIn()
    {
        cam.DOKill();
        cam.DOOrthoSize(inSize, zoomInSpeed).SetEase(easeType, easeAmplitude, easePeriod);
    }
}
