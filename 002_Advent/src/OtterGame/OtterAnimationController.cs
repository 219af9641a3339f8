/*
 * Drives the otter's look from DragAndShoot. It shows one visual per drag state, plays DOTween
 * scale and rotation polish on state changes, spins the visual root while moving, and shows the
 * Santa hat and trail particles when the hat is switched on. It listens to onStateChanged and
 * onSetSantaHat while enabled, and HandleSpin reads the rigidbody every frame. Tweens return to
 * the rest scale and rotation captured in Awake.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace OtterGame
{
    public class OtterAnimationController : MonoBehaviour
    {
        [Header("References")]
        public DragAndShoot dragAndShoot;
        /// <summary>
        /// Defaults to this object's transform when unset; spin and tweens act on it.
        /// </summary>
        public Transform visualRoot;
        [ItemCanBeNull]
        [SerializeField] private List<ParticleSystem> SantaPowerTrails;
        public GameObject santaHat;


        [Header("State Visual Mapping")]
        public List<StateVisual> stateVisuals = new List<StateVisual>();

        [Header("Polish Settings")]
        public float dragScale = 1.2f;
        public float dragPunch = 0.15f;
        public float moveTiltAmount = 25f;
        public float endBounceScale = 0.2f;

        [Header("Spin Settings")]
        public float maxSpinSpeed = 720f;
        /// <summary>
        /// Lower bound of the spin target while moving, so a slow otter still visibly spins.
        /// </summary>
        public float minimumpSpinSpeed = 200f;
        public float spinAcceleration = 2000f;
        public float spinDeceleration = 3000f;
        /// <summary>
        /// Degrees per second of spin for each unit of rigidbody speed.
        /// </summary>
        public float spinVelocityMultiplier = 50f;

        private float currentSpinSpeed = 0f;
        private float targetSpinSpeed = 0f;

        /// <summary>
        /// Built once in Awake from stateVisuals, so later edits to that list do not change it.
        /// </summary>
        private Dictionary<DragAndShoot.DragState, GameObject> visualLookup;

        private Vector3 originalScale;
        private Quaternion originalRotation;

        private void Awake()
        {
            if (visualRoot == null)
                visualRoot = transform;

            // Rest pose captured before any tween or spin touches the root.
            originalScale = visualRoot.localScale;
            originalRotation = visualRoot.localRotation;

            BuildLookup();
            DisableAllVisuals();

            santaHat.SetActive(false);

        }

        private void Update()
        {
            HandleSpin();
        }

        /// <summary>
        /// Each frame, the target is recomputed from the rigidbody's speed while Moving and is zero
        /// otherwise. The current speed moves toward it at spinAcceleration when rising and at
        /// spinDeceleration when falling. Example: speed 3 gives 150, raised to 200; speed 10 gives
        /// 500; speed 20 gives 1000, capped at 720 degrees per second.
        /// </summary>
        private void HandleSpin()
        {
            if (dragAndShoot == null || dragAndShoot.rb == null)
                return;

            if (dragAndShoot.CurrentState == DragAndShoot.DragState.Moving)
            {
                float velocity = dragAndShoot.rb.linearVelocity.magnitude;
                targetSpinSpeed = Mathf.Clamp(velocity * spinVelocityMultiplier, minimumpSpinSpeed, maxSpinSpeed);
            }
            else
            {
                targetSpinSpeed = 0f;
            }

            float acceleration = targetSpinSpeed > currentSpinSpeed
                ? spinAcceleration
                : spinDeceleration;

            // At 60 frames per second, each step changes the spin by about 33 degrees per second
            // when speeding up and by 50 when slowing down.
            currentSpinSpeed = Mathf.MoveTowards(
                currentSpinSpeed,
                targetSpinSpeed,
                acceleration * Time.deltaTime
            );

            // Below this threshold the root is left unrotated.
            if (Mathf.Abs(currentSpinSpeed) > 0.01f)
            {
                visualRoot.Rotate(Vector3.forward, currentSpinSpeed * Time.deltaTime);
            }
        }

        private void OnEnable()
        {
            if (dragAndShoot != null) { 
                dragAndShoot.onStateChanged.AddListener(OnStateChanged);
                dragAndShoot.onSetSantaHat.AddListener(OnSetSantaHat);
            }
        }

        private void OnDisable()
        {
            if (dragAndShoot != null) { 
                dragAndShoot.onStateChanged.RemoveListener(OnStateChanged);
                dragAndShoot.onSetSantaHat.RemoveListener(OnSetSantaHat);
            }
        }

        private void BuildLookup()
        {
            visualLookup = new Dictionary<DragAndShoot.DragState, GameObject>();

            foreach (var stateVisual in stateVisuals)
            {
                // The first entry for each state wins; duplicates and entries without a visual are
                // skipped.
                if (!visualLookup.ContainsKey(stateVisual.state) && stateVisual.visual != null)
                {
                    visualLookup.Add(stateVisual.state, stateVisual.visual);
                }
            }
        }

        /// <summary>
        /// The visual switch and polish happen on the state change itself; HandleSpin recomputes
        /// the spin target set here on the next frame.
        /// </summary>
        private void OnStateChanged(DragAndShoot.DragState state)
        {
            UpdateVisual(state);
            PlayPolishAnimation(state);

            if (state == DragAndShoot.DragState.Moving)
            {
                if (dragAndShoot != null && dragAndShoot.rb != null)
                {
                    float velocity = dragAndShoot.rb.linearVelocity.magnitude;
                    targetSpinSpeed = Mathf.Min(velocity * spinVelocityMultiplier, maxSpinSpeed);
                }
                else
                {
                    targetSpinSpeed = maxSpinSpeed;
                }
            }
            else
            {
                targetSpinSpeed = 0f;
            }
        }

        /// <summary>
        /// Turning the hat on plays every trail system; turning it off stops them.
        /// </summary>
        private void OnSetSantaHat(bool santaHatEnabled) {
            santaHat.SetActive(santaHatEnabled);
            
            if (santaHatEnabled) {
                foreach (ParticleSystem particleSystem in SantaPowerTrails) { 
                    particleSystem.Play();
                }
           
                return;
            }
            foreach (ParticleSystem particleSystem in SantaPowerTrails) { 
                particleSystem.Stop();
            }
        }

        /// <summary>
        /// States with no mapped visual end with every visual hidden.
        /// </summary>
        private void UpdateVisual(DragAndShoot.DragState state)
        {
            DisableAllVisuals();

            if (visualLookup.TryGetValue(state, out GameObject visual))
            {
                visual.SetActive(true);
            }
        }

        private void DisableAllVisuals()
        {
            foreach (var stateVisual in stateVisuals)
            {
                if (stateVisual.visual != null)
                {
                    stateVisual.visual.SetActive(false);
                }
            }
        }

        private void PlayPolishAnimation(DragAndShoot.DragState state)
        {
            // Stops earlier tweens on the root so the new state's scale and rotation tweens do not
            // fight the previous ones.
            visualRoot.DOKill();

            switch (state)
            {
                case DragAndShoot.DragState.Idle:
                    visualRoot
                        .DOScale(originalScale, 0.25f)
                        .SetEase(Ease.OutBack);
                    visualRoot
                        .DORotateQuaternion(originalRotation, 0.2f);
                    break;

                case DragAndShoot.DragState.Dragging:
                    DOTween.Sequence()
                        .Append(
                            visualRoot
                                .DOScale(originalScale * dragScale, 0.15f)
                                .SetEase(Ease.OutQuad)
                        )
                        .Append(
                            visualRoot
                                .DOPunchScale(Vector3.one * dragPunch, 0.25f, 8, 0.5f)
                        );
                    break;

                // No tween while moving; HandleSpin rotates the root instead.
                case DragAndShoot.DragState.Moving:
                    break;

                case DragAndShoot.DragState.EndMove:
                    visualRoot
                        .DOPunchScale(Vector3.one * endBounceScale, 0.3f, 10, 0.6f);
                    
                    // Reset rotation
                    visualRoot
                        .DORotateQuaternion(originalRotation, 0.2f);
                    break;
            }
        }

        [Serializable]
        public class StateVisual
        {
            public DragAndShoot.DragState state;
            public GameObject visual;
        }
    }
}
