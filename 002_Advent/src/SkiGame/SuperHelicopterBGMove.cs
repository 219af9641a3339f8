/*
 * Slides the background layer, the level scroll positions and a cloud particle system between
 * their normal places and offset ones as super mode turns on and off. Start caches the unshifted
 * background and scroll positions. Each Update steps animT toward 1 or 0 at animationSpeed per
 * second, then writes curve-shaped lerped positions back into bgLayer and gameController. The
 * equals key toggles the mode.
 */
using UnityEngine;

namespace SkiGame
{
    public class SuperHelicopterBGMove : MonoBehaviour
    {
        public ScrollingBackgroundSpriteLayer bgLayer;
        public Vector3 bgOffset;
        /// <summary>
        /// Cached once in Start, so changes made elsewhere to these positions are overwritten each
        /// frame.
        /// </summary>
        private Vector3 cachedBGLevelStart;
        private Vector3 cachedBGLevelEnd;
        public SkiGameController gameController;
        public Vector3 enviroOffset;
        private Vector3 cachedEnviroLevelStart;
        private Vector3 cachedEnviroLevelEnd;

        public Camera mainCamera;

        public ParticleSystem bigClouds;
        public float cloudsOffScreenY;
        public float cloudsDistanceFromCameraEdge = 5;

        public bool superMode;
        private bool cloudsOffScreen;
        private float animT;

        [Header("Animation Curves (Ascend into clouds)")]
        public AnimationCurve bgDescendCurve;
        public AnimationCurve enviroDescendCurve;
        public AnimationCurve cloudDescendCurve;

        [Header("Animation Curves (Descend into ground)")]
        public AnimationCurve bgAscendCurve;
        public AnimationCurve enviroAscendCurve;
        public AnimationCurve cloudAscendCurve;
        public float animationSpeed = 1;

        public Vector3 CachedLevelStart => cachedEnviroLevelStart;

        /// <summary>
        /// While falling, the curves are sampled with 1 - animT, so each set of curves runs from 0
        /// to 1 over its own transition. When super mode ends at animT 1, the ascend curves start
        /// at 0.
        /// </summary>
        private float AnimT => superMode ? animT : 1 - animT;

        void Start()
        {
            cachedEnviroLevelStart = gameController.startingLevelScrollPosition;
            cachedEnviroLevelEnd = gameController.endingLevelScrollPosition;
            cachedBGLevelStart = bgLayer.startPos;
            cachedBGLevelEnd = bgLayer.endPos;
        }

        public void EnableSuperMode()
        {
            superMode = true;
            // Restarts the cloud particles, which were paused when animT last reached 0.
            bigClouds.Play();
        }

        /// <summary>
        /// Clearing cloudsOffScreen lets the clouds be paused again when animT returns to 0.
        /// </summary>
        public void DisableSuperMode() {
            superMode = false;
            cloudsOffScreen = false;
        }

        /// <summary>
        /// Places the clouds at y 0, just past the camera's right edge: half the orthographic view
        /// width plus the edge distance. Orthographic size 5 with aspect 1.6 and distance 5 gives x
        /// 13.
        /// </summary>
        public Vector3 CloudOnScreenPosition => new Vector3(mainCamera.orthographicSize * mainCamera.aspect + cloudsDistanceFromCameraEdge, 0, bigClouds.transform.localPosition.z);

        public void Update() {
            if (Input.GetKeyDown(KeyCode.Equals)) {
                if (!superMode) {
                    EnableSuperMode();
                }
                else {
                    DisableSuperMode();
                }
            }


            if (superMode) {
                // At animationSpeed 1 a full transition takes one second, and the clamp keeps
                // animT resting at 0 or 1.
                animT = Mathf.Clamp01(animT + animationSpeed * Time.deltaTime);
            }
            else {
                animT = Mathf.Clamp01(animT - animationSpeed * Time.deltaTime);
            }

            // Recomputed every frame from the camera, so a change in aspect or size moves the
            // clouds too; the on-screen and off-screen points differ only in y.
            Vector3 cloudsOffScreenPos = new Vector3(mainCamera.orthographicSize * mainCamera.aspect + cloudsDistanceFromCameraEdge, cloudsOffScreenY, bigClouds.transform.localPosition.z);
            Vector3 cloudsOnScreenPos = new Vector3(cloudsOffScreenPos.x, 0, cloudsOffScreenPos.z);


            if (superMode) {
                // Both branches lerp between the same pair of positions with start and goal
                // swapped. A curve value of 0.25 moves each position a quarter of the way.
                bgLayer.startPos = MoveToPositionWithCurve(cachedBGLevelStart, cachedBGLevelStart + bgOffset, bgDescendCurve, AnimT);
                bgLayer.endPos = MoveToPositionWithCurve(cachedBGLevelEnd, cachedBGLevelEnd + bgOffset, bgDescendCurve, AnimT);
                gameController.startingLevelScrollPosition = MoveToPositionWithCurve(cachedEnviroLevelStart, cachedEnviroLevelStart + enviroOffset, bgDescendCurve, AnimT);
                gameController.endingLevelScrollPosition = MoveToPositionWithCurve(cachedEnviroLevelEnd, cachedEnviroLevelEnd + enviroOffset, bgDescendCurve, AnimT);
                bigClouds.transform.localPosition = MoveToPositionWithCurve(cloudsOffScreenPos, cloudsOnScreenPos, cloudDescendCurve, AnimT);
            }
            else {
                bgLayer.startPos = MoveToPositionWithCurve(cachedBGLevelStart + bgOffset, cachedBGLevelStart, bgAscendCurve, AnimT);
                bgLayer.endPos = MoveToPositionWithCurve(cachedBGLevelEnd + bgOffset, cachedBGLevelEnd, bgAscendCurve, AnimT);
                gameController.startingLevelScrollPosition = MoveToPositionWithCurve(cachedEnviroLevelStart + enviroOffset, cachedEnviroLevelStart, bgAscendCurve, AnimT);
                gameController.endingLevelScrollPosition = MoveToPositionWithCurve(cachedEnviroLevelEnd + enviroOffset, cachedEnviroLevelEnd, bgAscendCurve, AnimT);
                bigClouds.transform.localPosition = MoveToPositionWithCurve(cloudsOnScreenPos, cloudsOffScreenPos, cloudAscendCurve, AnimT);
            }

            // Pauses the clouds once per exit, when animT has reached 0; cloudsOffScreen prevents
            // repeats.
            if (animT == 0 && !cloudsOffScreen) {
                cloudsOffScreen = true;
                bigClouds.Pause();
            }

        }

        /// <summary>
        /// The curve output is the lerp factor. Vector3.Lerp clamps it to 0..1, so curve overshoot
        /// does not carry a position past its goal.
        /// </summary>
        Vector3 MoveToPositionWithCurve(Vector3 pos, Vector3 goal, AnimationCurve curve, float t) {
            return Vector3.Lerp(pos, goal, curve.Evaluate(t));
        }

    }
}
