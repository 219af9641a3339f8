/*
 * Flashes a full-screen vignette whenever the manager reports a player hit, then fades it out. The
 * handler is subscribed only while the component is enabled.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.SnowballFight
{
    public class Panel_PlayerHitEffect : MonoBehaviour
    {
        // References
        [SerializeField] private Image vignetteImage;
        
        // Tweakables
        [SerializeField] private float hitEffectDuration = 0.5f;
        [SerializeField] private Color hitEffectColor = Color.white;

        private void OnEnable()
        {
            SnowballFightManager.OnPlayerHit += SnowballFightManager_OnPlayerHit;

            // at the beginning is set to off
            vignetteImage.DOFade(0, 0);
        }

        private void OnDisable()
        {
            SnowballFightManager.OnPlayerHit -= SnowballFightManager_OnPlayerHit;
        }

        private void SnowballFightManager_OnPlayerHit(object sender, EventArgs e)
        {
            // Killing the image's tweens first stops an earlier fade from fighting the new one
            // when hits come quickly.
            DOTween.Kill(vignetteImage);

            vignetteImage.color = hitEffectColor;
            vignetteImage.DOFade(0, hitEffectDuration).SetEase(Ease.Linear);
        }
    }
}
