/*
 * Moves the reindeer up and down in its local y range depending on whether the player gave input,
 * starting from the first movement event. Movement events push it up, with a first-frame velocity
 * of 1 that decays along the speed curve. Frames with no input drop velocity to 0 and move it back
 * down. Pause events stop both updates and the animator.
 */
using UnityEngine;


#pragma warning disable 0649
namespace SkiGame
{
    public class Reindeer : MonoBehaviour
    {
        public Vector2 offsets = new Vector2(-0.3f, 0.50f);
        public Vector2 minAndMaxPositions = new Vector2(-8, 8);
        public Animator animator;
        public AnimationCurve speedCurve;

        void Awake()
        {
            Player.OnPlayerMovementDetected += OnPlayerMovementDetected;
            SkiGameController.OnPaused += OnGamePaused;
            SkiGameController.OnUnpaused += OnGameUnpaused;
        }

        void OnPlayerMovementDetected()
        {
            gameStarted = true;
            movementDetected = true;
        }

        void OnGamePaused()
        {
            gamePaused = true;
            animator.speed = 0;
        }

        void OnGameUnpaused()
        {
            gamePaused = false;
            animator.speed = 1f;
        }

        // Update is called once per frame
        void Update()
        {
            if (!gameStarted || gamePaused)
            {
                return;
            }

            var speedCurveValue = speedCurve.Evaluate(velocity);
            // Motion is upward while input continues and downward otherwise. The curve reads the
            // velocity from the previous frame.
            var deltaValue = Time.deltaTime * speedCurveValue * (movementDetected ? 1 : -1);

            //clamp absolute Y location
            var yPosition = transform.position.y + deltaValue;
            // The step is first limited so the world y stays within minAndMaxPositions. Example:
            // at y 7.9 with a step of 0.3, the step is cut to 0.1.
            deltaValue = Mathf.Clamp(deltaValue, minAndMaxPositions.x - yPosition, minAndMaxPositions.y - yPosition);

            //clamp local offset location
            var localYOffset = Mathf.Clamp(transform.localPosition.y + deltaValue, offsets.x, offsets.y);

            transform.localPosition = new Vector3(transform.localPosition.x, localYOffset, transform.localPosition.z);


            if (movementDetected)
            {
                if (!lastFrameMovementDetected)
                {
                    OnMovementStarted();
                }
                else
                {
                    // The velocity is set to 1 on the first moving frame and then decays by dt
                    // times the curve value each later frame, staying within 0..1.
                    velocity = Mathf.Clamp(velocity - (Time.deltaTime * speedCurveValue), 0, 1f);
                }
            }
            else
            {
                OnMovementStopped();
            }

            lastFrameMovementDetected = movementDetected;
            // The flag is consumed here, so the reindeer keeps rising only while movement events
            // keep arriving.
            movementDetected = false;
        }

        bool movementDetected;
        bool lastFrameMovementDetected;
        float velocity;


        /// <summary>
        /// Stays false until the first movement event, so the reindeer does not move before the
        /// player has done anything.
        /// </summary>
        bool gameStarted;
        bool gamePaused;
        void OnMovementStarted()
        {
            velocity = 1f;
        }

        void OnMovementStopped()
        {
            velocity = 0f;
        }

        private void OnDestroy()
        {
            Player.OnPlayerMovementDetected -= OnPlayerMovementDetected;
            SkiGameController.OnPaused -= OnGamePaused;
            SkiGameController.OnUnpaused -= OnGameUnpaused;
        }
    }
}
