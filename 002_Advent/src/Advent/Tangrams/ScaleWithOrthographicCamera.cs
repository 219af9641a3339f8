/*
 * Scales this object with an orthographic camera's size and can also follow the camera's x and y.
 * Size and scale are captured in Awake, and LateUpdate scales by their ratio each frame after any
 * camera changes.
 */
using UnityEngine;

namespace Advent.Tangrams
{
    public class ScaleWithOrthographicCamera : MonoBehaviour
    {

        [SerializeField]
        private Camera targetCamera;
        [SerializeField]
        private bool followCameraPosition;

        private float initialOrthographicSize;
        private Vector3 initialScale;

        private void Awake()
        {
            if(!targetCamera)
            {
                // Without an assigned camera the main camera is used.
                targetCamera = Camera.main;
            }

            initialOrthographicSize = targetCamera.orthographicSize;
            initialScale = transform.localScale;
        }

        private void LateUpdate()
        {
            // Ratio to the starting size: starting at 5 and now at 10 gives 2, doubling the
            // starting scale.
            float scaleFactor = targetCamera.orthographicSize / initialOrthographicSize;
            transform.localScale = initialScale * scaleFactor;
            if (followCameraPosition)
            {
                Vector3 pos = targetCamera.transform.position;
                // Keeps this object's own z, so only its x and y follow the camera.
                transform.position = new Vector3(pos.x, pos.y, transform.position.z);
            }
        }
    }
}
