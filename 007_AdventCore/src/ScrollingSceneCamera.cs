using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Advent.Core
{
    public class ScrollingSceneCamera : MonoBehaviour
    {

        //this scripts lets you scroll around the scene by dragging as long as the bounds are reached
        //slows down while overcoming boundaries "in the bleed area" while dragging
        //camera boundaries based on size of texture and perspective camera


        private new Camera camera;

        //camera boundaries
        public Vector2 worldBoundsX;
        /// <summary>
        /// Index 0 is the top (larger y) and index 1 the bottom, as the edge checks and
        /// GetBoundedCameraPositionY use them.
        /// </summary>
        public Vector2 worldBoundsY;

        /// <summary>
        /// Hard outer limits. The gap between these and worldBounds is the bleed area, and a side
        /// whose two values are equal has no bleed.
        /// </summary>
        public Vector2 worldMaximumBoundsX;
        public Vector2 worldMaximumBoundsY;

        private Vector3 dragMovement;
        private Vector3 lastDragPoint;

        private Vector3 inertia;
        private Vector3 inertiaBuildUp;

        //sides of camera
        private float leftEdge, rightEdge, topEdge, bottomEdge;

        //if bounds on a certain side are empty
        private bool bleedLeftEmpty, bleedRightEmpty, bleedTopEmpty, bleedBottomEmpty;

        public bool debugDrawBounds = true;

        [Range(0f, 1f)]
        public float innerInertiaDeceleration = 0.925f;
        [Range(0f, 1f)]
        public float outerInertiaFriction = 0.75f;
        public float bleedAreaLerpInwardFactor = 0.25f;
        public float bleedAreaInertiaDeceleration = 0.5f;

        //ignored tags
        public List<string> ignoredTags;
        public bool MouseInputEnabled { get; set; } = true;
        /// <summary>
        /// -1 means no finger is being tracked.
        /// </summary>
        private int startingTouchID = -1;
        private bool initialClickSuccess = false;
        public bool MovePosImmediately = false;

        public bool KeyboardInputEnabled { get; set; } = true;
        public bool enableZooming = true;
        public Vector2 zoomLimits = new Vector2(0, -2.4f);
        public float zoomSpeed = 1.0f;
        private float initialZoom;

        public GameObject DesktopResetCameraButton;
        public GameObject MobileResetCameraButton;
        public bool LockCamera = false;
        public CameraPositionsConfig ReturnCameraPositionConfig;
        public Dictionary<string, Vector3> StartingPositions;

        [HideInInspector]
        public bool ScrollingToAnimationActive = false;
        private Coroutine scrollToRoutine;

        void Start()
        {
            camera = GetComponent<Camera>();
            // Must be filled before the move below looks up the last visited scene.
            StartingPositions = GetStartingPositionsFromConfig(ReturnCameraPositionConfig);
            if(MovePosImmediately && PlayerPrefs.HasKey("LAST_SCENE_VISIT")) MoveCameraImmediatelyToPreDefinedPos(PlayerPrefs.GetString("LAST_SCENE_VISIT"));
            // Zoom limits and reset buttons are measured from whatever size the camera had at
            // Start.
            initialZoom = camera.orthographicSize;
        }

        void LateUpdate()
        {
            if(LockCamera) return;

            //camera orthographic size is based on half of camera ortho height. The camera's orthographic size is set to half of the vertical viewing volume.
            var cameraOrthoHeight = camera.orthographicSize * 2;

            //Calculate the horizontal width of the camera based on the height and aspect.
            var cameraOrthoWidth = camera.aspect * cameraOrthoHeight;

            //calculate camers edges
            leftEdge = transform.position.x - (cameraOrthoWidth / 2);
            // These edges come from the position at the start of this frame, before input and
            // inertia move it. Example: orthographicSize 5 and aspect 16:9 give height 10 and
            // width 17.78, so the left edge is x - 8.89.
            rightEdge = transform.position.x + (cameraOrthoWidth / 2);
            topEdge = transform.position.y + camera.orthographicSize;
            bottomEdge = transform.position.y - camera.orthographicSize;

            //check whether bounds are empty
            bleedLeftEmpty = Mathf.Approximately(worldBoundsX[0], worldMaximumBoundsX[0]);
            bleedRightEmpty = Mathf.Approximately(worldBoundsX[1], worldMaximumBoundsX[1]);
            bleedTopEmpty = Mathf.Approximately(worldBoundsY[0], worldMaximumBoundsY[0]);
            bleedBottomEmpty = Mathf.Approximately(worldBoundsY[1], worldMaximumBoundsY[1]);

            var centerWorldPos = new Vector3((worldBoundsX[0] + worldBoundsX[1]) / 2, (worldBoundsY[0] + worldBoundsY[1]) / 2, 0);

            //takes in consideration whether its touch or mouse input
            KeyboardInput();
            if (Input.touchCount == 0)
            {
                //moves camera with mouse
                MouseInput(cameraOrthoHeight, cameraOrthoWidth);
            }
            else
            {
                //moves camera with touch
                TouchInput(cameraOrthoHeight, cameraOrthoWidth);
            }

            // Order matters: input first, then inertia, then the inertia kill at the hard limit,
            // then the soft-bound target, zoom, and the final hard clamp.
            ApplyInertia();
            //moves back into boundaries if bleed area crosses camera boundaries
            CollideWithMaximumBoundary();

            // Target clamped to the inner bounds. It is only eased toward, never snapped to.
            Vector3 newCamPos = transform.position;
            newCamPos.x = GetBoundedCameraPositionX(cameraOrthoWidth, worldBoundsX[0], worldBoundsX[1]);
            newCamPos.y = GetBoundedCameraPositionY(cameraOrthoHeight, worldBoundsY[0], worldBoundsY[1]);


            // While released, the bleed area damps inertia and then pulls the camera back in.
            if (Input.GetMouseButton(0) == false)
            {
                //slow down deceleration when in bleed area
                SlowDownInertiaInBleedArea();

                //lerp towards viable camera position if in bleed area
                if ((leftEdge < worldBoundsX[0] || rightEdge > worldBoundsX[1] || topEdge > worldBoundsY[0] || bottomEdge < worldBoundsY[1]) && (inertia.magnitude < 0.01f))
                {
                    // The pull waits until inertia has decayed below 0.01 so a fling finishes
                    // first. Each frame covers a quarter of the remaining gap: 4 units off becomes
                    // 3, then 2.25.
                    transform.position = Vector3.Lerp(transform.position, newCamPos, bleedAreaLerpInwardFactor);
                }
            }
            else
            {
                //outside of bounding areas; camera can be dragged
                if (leftEdge < worldBoundsX[0] || rightEdge > worldBoundsX[1] || topEdge > worldBoundsY[0] || bottomEdge < worldBoundsY[1])
                {
                    //cancel out inertia and implement a lot slower speed only in -> direction of dragging
                    transform.position -= inertiaBuildUp * outerInertiaFriction * Mathf.Sign(Vector3.Dot(inertiaBuildUp, transform.position - centerWorldPos));
                }
            }

            if (enableZooming && !IsPointerOverUIObject())
            {
                // Scrolling up lowers orthographicSize, which zooms in.
                camera.orthographicSize = camera.orthographicSize - zoomSpeed * Input.GetAxis("Mouse ScrollWheel");
            }

            //ensure zooming is in bounds.
            camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, initialZoom + zoomLimits.y, initialZoom + zoomLimits.x);

            Vector3 newMaxCamPos = transform.position;
            newMaxCamPos.x = GetBoundedCameraPositionX(cameraOrthoWidth, worldMaximumBoundsX[0], worldMaximumBoundsX[1]);
            newMaxCamPos.y = GetBoundedCameraPositionY(cameraOrthoHeight, worldMaximumBoundsY[0], worldMaximumBoundsY[1]);
            //move camera back into bounds until edge of camera does not cross maximum boundary anylonger
            camera.transform.position = newMaxCamPos;

            if(enableZooming)
            {
                // Check if zoom has been changed
                if(camera.orthographicSize != initialZoom)
                {
                    //If zoom has changed dynamically, make both buttons active
                    if(DesktopResetCameraButton != null && MobileResetCameraButton != null)
                    {
                        DesktopResetCameraButton.SetActive(true);   
                        MobileResetCameraButton.SetActive(true);
                    }
                } else if (DesktopResetCameraButton != null
                    && MobileResetCameraButton != null)
                {
                    DesktopResetCameraButton.SetActive(false);   
                    MobileResetCameraButton.SetActive(false);   
                }
            }
            
            //draw boundaries in editor
            if (debugDrawBounds)
            {
                DrawDebugBoundaries();
            }
        }

        //moves camera with remaining inertia speed
        private void ApplyInertia()
        {
            // Inertia is applied first and then decayed. At 0.925 per frame, a speed of 0.5 drops
            // under 0.01 after about 50 frames, so the glide length depends on frame rate.
            if (inertia.magnitude > 0.01f)
            {
                transform.position += inertia;
                inertia *= innerInertiaDeceleration;
            }
            else
            {
                inertia = Vector3.zero;
            }
        }

        public void MouseInput(float cameraOrthoHeight, float cameraOrthoWidth)
        {
            // A running ScrollTo animation blocks drag input.
            if (!MouseInputEnabled || ScrollingToAnimationActive) return;

            if (Input.GetMouseButtonDown(0))
            {
                initialClickSuccess = true;

                //check whether we are hitting a UI element
                PointerEventData pointer = new PointerEventData(EventSystem.current);
                pointer.position = Input.mousePosition;
                List<RaycastResult> raycastResults = new List<RaycastResult>();
                // Any UI element under the pointer cancels the drag start.
                EventSystem.current.RaycastAll(pointer, raycastResults);

                Vector3 pos = Camera.main.ScreenToWorldPoint(pointer.position);
                // A zero direction returns every 2D collider overlapping the point. A collider
                // with an ignored tag also cancels the drag, and ignoredTags must be set when such
                // a collider is hit.
                RaycastHit2D[] hitInfo = Physics2D.RaycastAll(new Vector2(pos.x, pos.y), Vector2.zero);

                if (raycastResults.Count > 0)
                {
                    initialClickSuccess = false;
                }
                else if (hitInfo.Length > 0)
                {
                    foreach (var hit in hitInfo)
                    {
                        foreach (var tag in ignoredTags)
                        {
                            if (hit.collider.tag == tag)
                            {
                                initialClickSuccess = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    initialClickSuccess = true;
                }
            
            
                if (initialClickSuccess)
                {
                    lastDragPoint = Input.mousePosition;
                    // Positions are normalised to 0..1 of the screen. Scaling by the view size
                    // then moves the world under the finger one to one: dragging half the screen
                    // at width 17.78 moves 8.89 units.
                    lastDragPoint.x /= Screen.width;
                    lastDragPoint.y /= Screen.height;
                    //get rid of inertia as soon as its being clicked
                    inertia = Vector3.zero;
                }
            }

            if (Input.GetMouseButton(0) && initialClickSuccess)
            {
                Vector3 m = Input.mousePosition;
                m.x /= Screen.width;
                m.y /= Screen.height;

                // Previous minus current, so the camera moves opposite to the pointer and the
                // scene follows it.
                dragMovement = lastDragPoint - m;
                dragMovement.x *= cameraOrthoWidth;
                dragMovement.y *= cameraOrthoHeight;

                transform.position += dragMovement;
                // Smoothed build-up: each frame keeps 25% of the old value and takes 75% of this
                // frame's drag.
                inertiaBuildUp = Vector3.Lerp(inertiaBuildUp, dragMovement, 0.75f);

                lastDragPoint = Input.mousePosition;
                lastDragPoint.x /= Screen.width;
                lastDragPoint.y /= Screen.height;
            }

            if (Input.GetMouseButtonUp(0) && initialClickSuccess)
            {
                // Releasing hands the smoothed drag over as inertia for the glide.
                inertia = inertiaBuildUp;
                inertiaBuildUp = Vector3.zero;
                initialClickSuccess = false;
            }
        }

        public void TouchInput(float cameraOrthoHeight, float cameraOrthoWidth)
        {
            if (!MouseInputEnabled || ScrollingToAnimationActive) return;

            // A drag only starts from a touch in its Began phase that hits no UI and no ignored
            // tag.
            if (!initialClickSuccess && Input.touchCount > 0)
            {
                foreach (var touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began && IsClickValid(touch.position))
                    {
                        SetTouchAsStartingTouch(touch);
                        break;
                    }
                }
            }

            //if starting touch is no longer active, swap to any other finger that is currently placed on the screen
            if (initialClickSuccess && Input.touchCount > 1 && !IsStartingTouchStillActive())
            {
                bool foundNew = false;
                foreach (var touch in Input.touches)
                {
                    if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
                    {
                        SetTouchAsStartingTouch(touch);
                        foundNew = true;
                        break;
                    }
                }

                if (!foundNew)
                {
                    inertia = inertiaBuildUp = Vector3.zero;
                    startingTouchID = -1;
                    initialClickSuccess = false;
                }
            }

            if (initialClickSuccess)
            {
                var touchPosition = GetCurrentTouchPosition();

                touchPosition.x /= Screen.width;
                touchPosition.y /= Screen.height;

                dragMovement = lastDragPoint - touchPosition;
                dragMovement.x *= cameraOrthoWidth;
                dragMovement.y *= cameraOrthoHeight;

                // With zooming enabled, multi-touch does not move the camera, but the build-up
                // below still accumulates.
                if (!enableZooming || Input.touchCount <= 1) //Prevent zooming in from moving camera.
                {
                    transform.position += dragMovement;
                }
                inertiaBuildUp = Vector3.Lerp(inertiaBuildUp, dragMovement, 0.75f);

                lastDragPoint = touchPosition;
            }

            // Only ends the drag when the tracked finger itself ends. A finger taken over above
            // keeps the drag alive.
            if (initialClickSuccess && IsStartingTouchEnded())
            {
                inertia = inertiaBuildUp;
                inertiaBuildUp = Vector3.zero;
                initialClickSuccess = false;
                startingTouchID = -1;
            }
        }

        //check whether we are currently still touching with the finger that we started our scrolling with
        private bool IsStartingTouchStillActive()
        {
            foreach (var touch in Input.touches)
            {
                if (touch.fingerId == startingTouchID && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                {
                    return true;
                }
            }
            return false;
        }

        //check whether touch ended
        private bool IsStartingTouchEnded()
        {
            foreach (var touch in Input.touches)
            {
                if (touch.fingerId == startingTouchID && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
                {
                    return true;
                }
            }

            return false;
        }

        //treat touch as starting finger
        private void SetTouchAsStartingTouch(Touch touch)
        {
            initialClickSuccess = true;
            startingTouchID = touch.fingerId;
            lastDragPoint = touch.position;
            lastDragPoint.x /= Screen.width;
            lastDragPoint.y /= Screen.height;
            inertia = Vector3.zero;
        }

        //get position of touch with finger that we originally started our drag with and move accordingly
        private Vector3 GetCurrentTouchPosition()
        {
            foreach (var touch in Input.touches)
            {
                if(touch.fingerId == startingTouchID) return touch.position;
            }
            // Returned when the tracked finger is absent from this frame's touches.
            return Vector3.zero;
        }

        //check whether touched hitting UI or an object with an ignored tag
        private bool IsClickValid(Vector3 screenPosition)
        {
            //check whether we are hitting a UI element
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            pointer.position = screenPosition;
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, raycastResults);

             Vector3 pos = Camera.main.ScreenToWorldPoint(pointer.position);
             RaycastHit2D[] hitInfo = Physics2D.RaycastAll(new Vector2(pos.x, pos.y), Vector2.zero);

            if (raycastResults.Count > 0)
            {
                return false;
            }
            if (hitInfo.Length > 0)
            {
                foreach (var hit in hitInfo)
                {
                    foreach (var tag in ignoredTags)
                    {
                        if (hit.collider.CompareTag(tag)) 
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        
        // For debug purposes, you can press the arrow keys to move the camera.
        public void KeyboardInput ()
        {
            if (!KeyboardInputEnabled || ScrollingToAnimationActive  || LockCamera) return;
            Vector3 movement = Vector3.zero;

            // Left Arrow down
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                movement.x = -1.0f;
            }
            // Right arrow down
            if (Input.GetKey(KeyCode.RightArrow))
            {
                movement.x = 1.0f;
            }
            // Down arrow key
            if(Input.GetKey(KeyCode.DownArrow)) {
                movement.y = -1.0f;
            }
            // Up arrow
            if(Input.GetKey(KeyCode.UpArrow))
            {
                movement.y = 1.0f;
            }

            // Moves 10 world units per second. When opposite keys are held together, right and up
            // win because they are checked last.
            this.transform.position += movement * Time.deltaTime * 10.0f;

            // Moving the camera with movement method? Cancel inertia.
            if (movement != Vector3.zero)
            {
                inertia *= 0.0f;
            }
        }

        // Scrolls to a position over a set amount of time.
        public void ScrollTo(Vector3 position, float timeInSeconds = 0.5f)
        {
            // Only one scroll coroutine drives the position at a time.
            if (scrollToRoutine != null) StopCoroutine(scrollToRoutine);
            scrollToRoutine = StartCoroutine(scrollToOverTime(position, timeInSeconds));
        }

        IEnumerator scrollToOverTime(Vector3 position, float timeInSeconds)
        {
            ScrollingToAnimationActive = true;
            Vector3 startPos = transform.position;
            float elapsed = 0.0f;

            while(elapsed < timeInSeconds)
            {
                elapsed += Time.deltaTime;
                // t can pass 1 on the last frame. SmoothStep clamps it, and the final assignment
                // snaps exactly. A duration of 0 jumps at once.
                float t = elapsed/timeInSeconds;
                this.transform.position = new Vector3(Mathf.SmoothStep(startPos.x, position.x, t), Mathf.SmoothStep(startPos.y, position.y, t), Mathf.SmoothStep(startPos.z, position.z, t));
                // LateUpdate still runs between steps and hard-clamps, so a target outside the
                // maximum bounds is not held.
                yield return new WaitForEndOfFrame();
            }
            transform.position = position;
            ScrollingToAnimationActive = false;
        }

        public void MoveCameraBy(Vector3 deltaMovement, bool cancelInertia = true)
        {
            this.transform.position += deltaMovement;
            if (cancelInertia)
            {
                inertia *= 0.0f;
            }
        }

        
        //slow down 
        private void SlowDownInertiaInBleedArea()
        {
            //horizontal inertia
            if (bleedTopEmpty && bleedBottomEmpty)
            {
                if (leftEdge < worldBoundsX[0] || rightEdge > worldBoundsX[1])
                {
                    // Only the horizontal edges are checked when top and bottom have no bleed.
                    // Each frame in the bleed area halves inertia by default: 0.4, then 0.2, then
                    // 0.1.
                    inertia.x *= bleedAreaInertiaDeceleration;
                    inertia.y *= bleedAreaInertiaDeceleration;
                }
            }
            //vertical inertia
            else if (bleedLeftEmpty && bleedRightEmpty)
            {
                if (topEdge > worldBoundsY[0] || bottomEdge < worldBoundsY[1])
                {
                    inertia.x *= bleedAreaInertiaDeceleration;
                    inertia.y *= bleedAreaInertiaDeceleration;
                }
            }
            //both
            else if (leftEdge <= worldBoundsX[0] || rightEdge >= worldBoundsX[1] || topEdge >= worldBoundsY[0] || bottomEdge <= worldBoundsY[1])
            {
                inertia.x *= bleedAreaInertiaDeceleration;
                inertia.y *= bleedAreaInertiaDeceleration;
                
            }
        }

        //kill inertia if camera hits maximum boundary
        private void CollideWithMaximumBoundary()
        {
            //horizontal inertia
            if (bleedTopEmpty && bleedBottomEmpty)
            {
                // Inertia is zeroed at the hard limit before the clamp, so the camera does not
                // push against it frame after frame.
                if (leftEdge < worldMaximumBoundsX[0] || rightEdge > worldMaximumBoundsX[1])
                {
                    inertia.x = 0f;
                    inertia.y = 0f;
                }
            }
            //vertical inertia
            else if (bleedLeftEmpty && bleedRightEmpty)
            {
                if (topEdge > worldMaximumBoundsY[0] || bottomEdge < worldMaximumBoundsY[1])
                {
                    inertia.x = 0f;
                    inertia.y = 0f;
                }
            }
            //both
            else if (leftEdge <= worldMaximumBoundsX[0] || rightEdge >= worldMaximumBoundsX[1] || topEdge >= worldMaximumBoundsY[0] || bottomEdge <= worldMaximumBoundsY[1])
            {
                inertia.x = 0f;
                inertia.y = 0f;
            }
        }

        private void DrawDebugBoundaries()
        {
            
        }






        //get left and right boundaries know where to draw bleed area and where to limit camera movement
        private float GetBoundedCameraPositionX(float cameraOrthoWidth, float worldXMin, float worldXMax)
        {
            Vector3 camPosition = transform.position;

            var halfCameraWidth = cameraOrthoWidth / 2;

            //camera is wider than world; move to center of world
            if (cameraOrthoWidth > Mathf.Abs(worldXMax - worldXMin))
            {
                // A view wider than the allowed range is centred on it.
                return (worldXMin + worldXMax) / 2;
            }

            //hitting left boundary; keep at minimum
            if (camPosition.x - halfCameraWidth < worldXMin)
            {
                return worldXMin + halfCameraWidth;
            }

            //right boundary reached; keep at maximum
            if (camPosition.x + halfCameraWidth > worldXMax)
            {
                // Example: range -10 to 10, width 17.78, x 5. The right edge is 13.89, so x
                // becomes 10 - 8.89 = 1.11.
                return worldXMax - halfCameraWidth;
            }

            return camPosition.x;
        }


        //get top and bottom boundaries to know where to draw bleed area and where to limit camera movement
        private float GetBoundedCameraPositionY(float cameraOrthoHeight, float worldYMin, float worldYMax)
        {
            Vector3 camPosition = transform.position;
            // Half height is read from the camera directly, not from cameraOrthoHeight.
            var halfCameraHeight = camera.orthographicSize;

            //camera is bigger than world; move to center
            if (cameraOrthoHeight > Mathf.Abs(worldYMax - worldYMin))
            {
                return (worldYMin + worldYMax) / 2;
            }


            // worldYMin is the top bound here. Example: bounds (5, -5), size 3, y 4 gives a top
            // edge of 7, so y becomes 2.
            if (camPosition.y + halfCameraHeight > worldYMin)
            {
                return worldYMin - halfCameraHeight;

            }
            if (camPosition.y - halfCameraHeight < worldYMax)
            {
                return worldYMax + halfCameraHeight;
            }

            return camPosition.y;
        }

        private void MoveCameraImmediatelyToPreDefinedPos(string lastScene)
        {
            if (!ReturnCameraPositionConfig) return;

            //camera orthographic size is based on half of camera ortho height. The camera's orthographic size is set to half of the vertical viewing volume.
            var cameraOrthoHeight = camera.orthographicSize * 2;

            //Calculate the horizontal width of the camera based on the height and aspect.
            var cameraOrthoWidth = camera.aspect * cameraOrthoHeight;
            // An unknown scene name falls back to the config's default position.
            if(!StartingPositions.ContainsKey(lastScene))
            {
                transform.position = ReturnCameraPositionConfig.DefaultStartingPosition;
            }
            else
            {
                transform.position = StartingPositions[lastScene];
            }

            // Only the maximum bounds are applied here. The inner bounds ease in later through
            // LateUpdate.
            Vector3 newMaxCamPos = transform.position;
            newMaxCamPos.x = GetBoundedCameraPositionX(cameraOrthoWidth, worldMaximumBoundsX[0], worldMaximumBoundsX[1]);
            newMaxCamPos.y = GetBoundedCameraPositionY(cameraOrthoHeight, worldMaximumBoundsY[0], worldMaximumBoundsY[1]);
            transform.position = newMaxCamPos;
        }

        public void animateReturnCamera()
        {
            if(enableZooming)
            {
                // Only the zoom returns, over 0.5 seconds, and the position is left unchanged.
                camera.DOOrthoSize(initialZoom, 0.5f);
            }
        }

        private bool IsPointerOverUIObject()
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            // Any UI hit under the mouse blocks scroll-wheel zoom.
            return results.Count > 0;
        }

        private Dictionary<string, Vector3> GetStartingPositionsFromConfig(CameraPositionsConfig config)
        {
            Dictionary<string, Vector3> outData = new Dictionary<string, Vector3>();
            if(!config)
                return outData;

            foreach(ReturnCameraPositionData cameraTransform in config.ReturnCameraPositions)
            {
                // Dictionary.Add throws on a repeated SceneName, so each scene may appear only
                // once in the config.
                outData.Add(cameraTransform.SceneName, cameraTransform.CameraPosition);
            }
            return outData;
        }
    }
}
