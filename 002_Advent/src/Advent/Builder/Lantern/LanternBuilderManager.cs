/*
 * Drives a lantern builder's glow sprite and its background sprite mask on top of the shared
 * builder behaviour. The glow is shown or hidden by changing the glow renderer's alpha. Awake sets
 * that alpha at once, while the public toggle methods, or an inspector change during play mode,
 * fade it with a tween. glowOn is the single glow state, and SetGlow keeps the validation tracking
 * in step with it so OnValidate does not start a second fade. In display mode Start picks the glow
 * sprite that matches the builder index.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Advent.Builder.Lantern
{
    public class LanternBuilderManager : BuilderManager
    {
        [Header("Lantern Glow")]
        [SerializeField]
        private List<Sprite> glowFrames = new List<Sprite>();

        [SerializeField]
        private SpriteRenderer glowRenderer;

        [SerializeField]
        private bool glowOn = true;

        [SerializeField]
        [Min(0)]
        private float glowFadeDuration = 0.3f;

        [Header("Diecut Masking")]
        [SerializeField]
        private SpriteMask backgroundMask;

        /// <summary>
        /// Holds the current fade. It is killed before each new fade and when the object is
        /// disabled or destroyed, so two fades never compete for the alpha.
        /// </summary>
        private Tween glowTween;
        /// <summary>
        /// OnValidate compares glowOn with this value to tell a real inspector edit from a repeated
        /// call. hasValidatedGlowOn marks that a baseline has been recorded.
        /// </summary>
        private bool lastValidatedGlowOn;
        private bool hasValidatedGlowOn;

        protected override void Awake()
        {
            base.Awake();
            lastValidatedGlowOn = glowOn;
            hasValidatedGlowOn = true;
            // Sets the alpha directly, with no tween, so the lantern starts in its saved state
            // without a visible fade.
            ApplyGlowImmediately();
        }

        private void OnValidate()
        {
            // The first call only records a baseline, so loading the component never starts a
            // fade.
            if (!hasValidatedGlowOn)
            {
                lastValidatedGlowOn = glowOn;
                hasValidatedGlowOn = true;
                return;
            }

            // Outside play mode, or when the value is unchanged, only the baseline is refreshed
            // and no tween is started.
            if (!Application.isPlaying || lastValidatedGlowOn == glowOn)
            {
                lastValidatedGlowOn = glowOn;
                return;
            }

            lastValidatedGlowOn = glowOn;
            SetGlow(glowOn);
        }

        public override void Start()
        {
            base.Start();
            if (DisplayMode)
            {
                LoadGlowFrame();
            }
        }

        public override void ChangeBuilderBackgroundImage()
        {
            base.ChangeBuilderBackgroundImage();

            if (backgroundMask != null && Background != null)
            {
                // The mask takes the background's sprite, so the mask's shape follows whichever
                // background is shown.
                backgroundMask.sprite = Background.sprite;
            }
        }

        private void OnDisable()
        {
            KillGlowTween();
        }

        private void OnDestroy()
        {
            KillGlowTween();
        }

        public void TurnOn()
        {
            SetGlow(true);
        }

        public void TurnOff()
        {
            SetGlow(false);
        }

        public void ToggleGlow()
        {
            SetGlow(!glowOn);
        }

        private void SetGlow(bool value)
        {
            glowOn = value;
            lastValidatedGlowOn = glowOn;
            hasValidatedGlowOn = true;
            KillGlowTween();

            if (glowRenderer != null)
            {
                // DOFade animates from the current alpha, so toggling mid-fade reverses from
                // wherever the alpha is.
                glowTween = glowRenderer.DOFade(glowOn ? 1f : 0f, glowFadeDuration);
            }
        }

        private void LoadGlowFrame()
        {
            if (glowRenderer == null)
            {
                return;
            }

            // builderIndex counts from 1 here: builder 3 uses glowFrames[2]. An index of 0, or one
            // past the list, logs a warning and keeps the current sprite.
            int frameIndex = builderIndex - 1;
            if (frameIndex < 0 || frameIndex >= glowFrames.Count)
            {
                Debug.LogWarning($"No lantern glow frame at index {frameIndex} for '{ForceOpenThisFile}'.", this);
                return;
            }

            glowRenderer.sprite = glowFrames[frameIndex];
        }

        private void ApplyGlowImmediately()
        {
            if (glowRenderer == null)
            {
                return;
            }

            Color glowColor = glowRenderer.color;
            glowColor.a = glowOn ? 1f : 0f;
            glowRenderer.color = glowColor;
        }

        private void KillGlowTween()
        {
            glowTween?.Kill();
            glowTween = null;
        }
    }
}
