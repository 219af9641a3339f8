/*
 * Drives a lights on/off switch for the empty lantern: a UI Toggle, two labels, a sliding graphic,
 * an arrow and a sprite overlay all reflect one bool that is saved to PlayerPrefs. Awake loads the
 * saved value and snaps every visual to it, and while enabled the Toggle's value changes call
 * SetLightsOn. Each change saves the value, updates the Toggle without raising its event, kills
 * any running DOTween sequence and then either snaps the visuals or builds a new animated
 * sequence. Disabling kills the animation and snaps to the final state, so nothing is left
 * mid-tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Builder.Lantern
{
    // This handles the way the toggle on the empty lantern behaves so it looks like we have Lights On/Off.
    public class Toggle_LanternLights : MonoBehaviour
    {
        [SerializeField] private Toggle lightsToggle;

        [Header("State")]
        [SerializeField] private bool lightsOn = true;
        /// <summary>
        /// An empty key turns off both loading and saving.
        /// </summary>
        [SerializeField] private string playerPrefsKey = "LanternLightsOn";

        [Header("Labels")]
        [SerializeField] private TMP_Text lightsOnText;
        [SerializeField] private TMP_Text lightsOffText;
        [SerializeField, Min(0f)] private float textFadeDuration = 0.15f;

        [Header("Sliding Graphic")]
        [SerializeField] private RectTransform slidingGraphic;
        [SerializeField] private Vector2 onAnchoredPosition;
        [SerializeField] private Vector2 offAnchoredPosition;
        [SerializeField, Min(0f)] private float slideDuration = 0.3f;
        [SerializeField] private Ease slideEase = Ease.Linear;

        [Header("Arrow")]
        [SerializeField] private Graphic arrowGraphic;
        [SerializeField, Min(0f)] private float arrowAnimationDuration = 0.3f;
        /// <summary>
        /// Z rotation of the arrow in the off state; the on state is always 0.
        /// </summary>
        [SerializeField] private float arrowRotation = 180f;

        [Header("Lights Off Overlay")]
        [SerializeField] private SpriteRenderer lightsOffImage;
        [SerializeField, Min(0f)] private float lightsOffImageFadeDuration = 0.3f;

        /// <summary>
        /// The one running toggle animation, or null; it is killed before any new state is applied
        /// so two tweens never drive the same graphics.
        /// </summary>
        private Sequence toggleSequence;

        public bool LightsOn => lightsOn;

        private void Awake()
        {
            LoadState();
            ApplyStateImmediately();
        }

        private void OnEnable()
        {
            if (lightsToggle != null)
            {
                // Added in OnEnable and removed in OnDisable, so a disabled switch does not react
                // to the Toggle.
                lightsToggle.onValueChanged.AddListener(SetLightsOn);
            }
        }

        private void OnDisable()
        {
            if (lightsToggle != null)
            {
                lightsToggle.onValueChanged.RemoveListener(SetLightsOn);
            }

            KillSequence();
            // Snaps the visuals to the final state after killing the tween, so re-enabling shows a
            // finished switch.
            ApplyStateImmediately();
        }

        private void OnDestroy()
        {
            KillSequence();
        }

        public void Toggle()
        {
            SetLightsOn(!lightsOn);
        }

        public void SetLightsOn(bool value)
        {
            SetLightsOn(value, animated: true);
        }

        public void SetLightsOn(bool value, bool animated)
        {
            lightsOn = value;
            SaveState();
            // SetIsOnWithoutNotify is used, so a call coming from the Toggle's own listener does
            // not loop back into SetLightsOn.
            SyncToggle();

            KillSequence();

            // Tweens are skipped when the object is inactive or disabled, and the end state is
            // applied at once instead.
            if (!animated || !isActiveAndEnabled)
            {
                ApplyStateImmediately();
                return;
            }

            BuildAnimation();
        }

        /// <summary>
        /// Re-reads the stored value and applies it without animation and without saving it back.
        /// </summary>
        public void RefreshFromPlayerPrefs()
        {
            LoadState();
            SyncToggle();
            KillSequence();
            ApplyStateImmediately();
        }

        private void BuildAnimation()
        {
            toggleSequence = DOTween.Sequence();

            FadeGraphic(lightsOnText, lightsOn ? 1f : 0f, textFadeDuration);
            FadeGraphic(lightsOffText, lightsOn ? 0f : 1f, textFadeDuration);
            if (lightsOffImage != null)
            {
                // The overlay is switched at once, not faded, when the animation starts.
                lightsOffImage.enabled = !lightsOn;
            }

            if (slidingGraphic != null)
            {
                // Join makes the label fades, the slide and the arrow sequence all start together
                // and run in parallel.
                toggleSequence.Join(
                    slidingGraphic
                        .DOAnchorPos(lightsOn ? onAnchoredPosition : offAnchoredPosition, slideDuration)
                        .SetEase(slideEase)
                );
            }

            AddArrowAnimation();
        }

        private void FadeGraphic(Graphic graphic, float targetAlpha, float duration)
        {
            if (graphic != null)
            {
                toggleSequence.Join(graphic.DOFade(targetAlpha, duration));
            }
        }

        private void AddArrowAnimation()
        {
            if (arrowGraphic == null)
            {
                return;
            }

            // The arrow animation is split into three equal phases: fade out, rotate, fade in.
            // Example: 0.3 s gives 0.1 s for each.
            float phaseDuration = arrowAnimationDuration / 3f;
            float targetRotation = lightsOn ? 0f : arrowRotation;
            var arrowSequence = DOTween.Sequence();

            arrowSequence.Append(arrowGraphic.DOFade(0f, phaseDuration));
            arrowSequence.Append(
                arrowGraphic.rectTransform
                    .DOLocalRotate(new Vector3(0f, 0f, targetRotation), phaseDuration, RotateMode.FastBeyond360)
            );
            arrowSequence.Append(arrowGraphic.DOFade(1f, phaseDuration));

            toggleSequence.Join(arrowSequence);
        }

        private void ApplyStateImmediately()
        {
            SyncToggle();

            SetAlpha(lightsOnText, lightsOn ? 1f : 0f);
            SetAlpha(lightsOffText, lightsOn ? 0f : 1f);
            
            if (lightsOffImage != null) {
                lightsOffImage.enabled = !lightsOn;
            }

            if (slidingGraphic != null)
            {
                slidingGraphic.anchoredPosition = lightsOn ? onAnchoredPosition : offAnchoredPosition;
            }

            if (arrowGraphic != null)
            {
                SetAlpha(arrowGraphic, 1f);
                arrowGraphic.rectTransform.localRotation = Quaternion.Euler(0f, 0f, lightsOn ? 0f : arrowRotation);
            }
        }

        private void LoadState()
        {
            if (!string.IsNullOrEmpty(playerPrefsKey))
            {
                // The current lightsOn is the fallback, so a missing key keeps the inspector
                // value; any stored number other than 1 reads as off.
                lightsOn = PlayerPrefs.GetInt(playerPrefsKey, lightsOn ? 1 : 0) == 1;
            }
        }

        private void SaveState()
        {
            if (string.IsNullOrEmpty(playerPrefsKey))
            {
                return;
            }

            PlayerPrefs.SetInt(playerPrefsKey, lightsOn ? 1 : 0);
            // Written to storage at once rather than waiting for a later save.
            PlayerPrefs.Save();
        }

        private void SyncToggle()
        {
            if (lightsToggle != null)
            {
                lightsToggle.SetIsOnWithoutNotify(lightsOn);
            }
        }

        private void SetAlpha(Graphic graphic, float alpha)
        {
            if (graphic == null)
            {
                return;
            }

            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }

        private void KillSequence()
        {
            if (toggleSequence == null)
            {
                return;
            }

            toggleSequence.Kill();
            toggleSequence = null;
        }
    }
}
