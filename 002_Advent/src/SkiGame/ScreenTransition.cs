/*
 * Drives the full-screen fade used between screens. FadeIn tweens the overlay to fadeColor with
 * DOTween. FadeOut tweens only its alpha to zero over fadeTime plus snowwait. Both block raycasts
 * on the overlay until their tween completes. Each call also makes a screen-sized RenderTexture
 * that renderCamera draws into and renderImage shows, and Update keeps those two enabled only
 * while snow particles exist.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class ScreenTransition : MonoBehaviour
    {
        public Image fadeOverlay;
        public Image darkeningOverlay;
        public ParticleSystem fadeEffectSnowParticles;

        public Color fadeColor = Color.white;
        public float fadeTime;
        public float snowRate;
        public float snowwait;

        public Color darkenColor;
        public float darkenTime;

        public Camera renderCamera;
        public RawImage renderImage;


        RenderTexture rt;

        /// <summary>
        /// Callers wait this long for each half; for example, snowwait 0.5 and fadeTime 1 give 1.5
        /// seconds.
        /// </summary>
        public float TotalFadeInTime => snowwait + fadeTime;
        public float TotalFadeOutTime => snowwait + fadeTime;

        /// <summary>
        /// Releases the previous texture before making a new one at the current screen size with a
        /// 16-bit depth buffer. Nothing happens unless both the camera and the image are assigned.
        /// </summary>
        void InitializeRT()
        {
            if (renderCamera != null && renderImage != null) {
                if (rt != null) {
                    rt.Release();
                }
                renderCamera.targetTexture = rt = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
                renderImage.texture = rt;
                renderImage.enabled = renderCamera.enabled = true;
            }
        }

        void Update()
        {
            // Runs every frame, so the enabling done in InitializeRT lasts only until the next
            // Update when there are no live particles.
            renderImage.enabled = renderCamera.enabled = fadeEffectSnowParticles.particleCount != 0;
        }

        /// <summary>
        /// Frees the GPU memory held by the last texture made.
        /// </summary>
        void OnDestroy() {
            if (rt != null) {
                rt.Release();
            }
        }

        public void FadeIn()
        {
            EnableScreenBlock();
            InitializeRT();
            StartCoroutine(fadetoblack());
        }
        private System.Collections.IEnumerator fadetowhite()
        {
            TurnOnSnow();
            darkeningOverlay.DOColor(darkenColor, darkenTime);
            yield return new WaitForSeconds(snowwait);
            fadeOverlay.DOColor(fadeColor, fadeTime).OnComplete(() =>
            {
                TurnOffSnow();
                DisableScreenBlock();
            });
        }
        private System.Collections.IEnumerator fadetoblack()
        {
            // Raycasts stay blocked until the tween finishes; the coroutine itself ends after one
            // frame.
            fadeOverlay.DOColor(fadeColor, fadeTime).OnComplete(() =>
            {
                DisableScreenBlock();
            });
            yield return null;
        }

        public void FadeOut()
        {
            EnableScreenBlock();
            InitializeRT();
            StartCoroutine(fadeoutfromblack());
        }
        private System.Collections.IEnumerator fadeoutfromwhite()
        {
            TurnOnSnow();
            fadeEffectSnowParticles.Simulate(1); // Skip past the beginning
            fadeEffectSnowParticles.Play();
            

            darkeningOverlay.color = darkenColor;
            Color fadeOutColor = new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0f);
            fadeOverlay.DOColor(fadeOutColor, fadeTime + snowwait).OnComplete(() =>
            {
                TurnOffSnow();
                DisableScreenBlock();
            });
            yield return new WaitForSeconds(snowwait);
            darkeningOverlay.DOColor(Color.clear, darkenTime);
        }

        private System.Collections.IEnumerator fadeoutfromblack()
        {
            // Keeps the RGB of fadeColor and tweens only alpha to 0, over fadeTime plus snowwait
            // to match TotalFadeOutTime.
            Color fadeOutColor = new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0f);
            fadeOverlay.DOColor(fadeOutColor, fadeTime + snowwait).OnComplete(() =>
            {
                TurnOffSnow();
                DisableScreenBlock();
            });
            yield return null;
        }

        void TurnOnSnow()
        {
            var emissionModule = fadeEffectSnowParticles.emission;
            // Changes only the emission rate. Particles already emitted keep living after
            // TurnOffSnow sets the rate to 0.
            emissionModule.rateOverTime = snowRate;
        }

        void TurnOffSnow()
        {
            var emissionModule = fadeEffectSnowParticles.emission;
            emissionModule.rateOverTime = 0;
        }

        /// <summary>
        /// While raycastTarget is on, the overlay Image catches pointer input and stops clicks from
        /// reaching the UI beneath it.
        /// </summary>
        void EnableScreenBlock()
        {
            fadeOverlay.raycastTarget = true;
        }
        void DisableScreenBlock()
        {
            fadeOverlay.raycastTarget = false;
        }

        void TurnOnRTAndCamera()
        {
            renderImage.enabled = renderCamera.enabled = true;
        }

        void TurnOffRTAndCamera()
        {
            renderImage.enabled = renderCamera.enabled = false;
        }
        
    }
}
