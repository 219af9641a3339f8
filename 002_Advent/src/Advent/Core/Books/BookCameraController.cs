/*
 * Each frame applies the drag and scroll input, then clamps the position to a box around where the
 * camera stood in Awake. The flags freeze either input, but the clamp still runs.
 */
using UnityEngine;

namespace Advent.Core.Books
{
    /// <summary>
    /// Camera of a book scene: dragging pans and the scroll wheel zooms, keeping the camera within
    /// worldLimits of where it started. Menus turn panning or zooming off while they are open.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class BookCameraController : MonoBehaviour
    {
        /// <summary>
        /// These are half-extents: the camera may move up to x sideways and up to y vertically from
        /// its starting position.
        /// </summary>
        public Vector2 worldLimits;
        public bool disablePanning;
        public bool disableZooming;

        /// <summary>
        /// The minimum and maximum orthographic size. Scrolling up lowers the size, which zooms in.
        /// </summary>
        [SerializeField]
        private Vector2 zoomLimits = new Vector2(2f, 5.4f);
        [SerializeField]
        private float zoomSpeed = 1f;

        private Camera cam;
        private Vector3 origin;
        private Vector3 lastDragPoint;

        private void Awake()
        {
            cam = GetComponent<Camera>();
            origin = transform.position;
        }

        private void LateUpdate()
        {
            if (!disablePanning)
            {
                Vector3 pointer = cam.ScreenToWorldPoint(Input.mousePosition);
                if (Input.GetMouseButtonDown(0))
                {
                    lastDragPoint = pointer;
                }
                else if (Input.GetMouseButton(0))
                {
                    // Moving by last point minus current point keeps the world point under the
                    // pointer fixed, so the scene follows the drag.
                    Vector3 move = lastDragPoint - pointer;
                    move.z = 0;
                    transform.position += move;
                }
            }

            if (!disableZooming)
            {
                cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - zoomSpeed * Input.GetAxis("Mouse ScrollWheel"), zoomLimits.x, zoomLimits.y);
            }

            Vector3 p = transform.position;
            p.x = Mathf.Clamp(p.x, origin.x - worldLimits.x, origin.x + worldLimits.x);
            p.y = Mathf.Clamp(p.y, origin.y - worldLimits.y, origin.y + worldLimits.y);
            transform.position = p;
            // The drag point is sampled again after the move and the clamp. Once the camera has
            // moved, the same screen pixel maps to a new world point, so reusing the old sample
            // would apply this frame's move a second time next frame.
            if (!disablePanning && Input.GetMouseButton(0))
            {
                lastDragPoint = cam.ScreenToWorldPoint(Input.mousePosition);
            }
        }
    }
}
