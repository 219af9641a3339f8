/*
 * Shows a Santa hat panel with a draining fill bar while a Santa hat power-up lasts. Awake
 * subscribes to the manager's power-up and new-game events and parks the panel below the screen. A
 * granted Santa hat slides the panel in, drains the fill over the freeze duration, and slides it
 * back out. A new game cancels this and slides the panel out.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Advent.Games.SnowballFight.Ui
{
    public class Panel_SantaHat : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private Transform showTarget = null;
        [SerializeField] private Image fillImage = null;
        private RectTransform rectTransform = null;

        [Header("Tweakables")]
        [SerializeField] private float inDuration = 0.5f;
        [SerializeField] private float outDuration = 0.5f;

        private void Awake()
        {
            SnowballFightManager.OnPowerUpGranted += SnowballFightManager_OnPowerUpGranted;
            SnowballFightManager.OnNewGame += SnowballFightManager_OnNewGame;
            rectTransform = GetComponent<RectTransform>();
            // The hidden spot is twice the panel's height below zero. With a rect height of 100,
            // the panel's y becomes -200, and x and z stay where they are.
            transform.position = new Vector3(rectTransform.position.x, -GetComponent<RectTransform>().rect.height * 2, rectTransform.position.z);
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnPowerUpGranted -= SnowballFightManager_OnPowerUpGranted;
            SnowballFightManager.OnNewGame -= SnowballFightManager_OnNewGame;
        }

        private void SnowballFightManager_OnPowerUpGranted(Target_FlyingPowerUp targetPowerUp)
        {
            if (targetPowerUp is Target_FlyingPowerUp_SantaHat target_FlyingPowerUp_SantaHat)
            {
                RefreshPowerUp(target_FlyingPowerUp_SantaHat.FreezeDuration);
            }
        }

        private void SnowballFightManager_OnNewGame(int startingLives)
        {
            // Killing tweens on both targets stops a running countdown so it cannot later slide
            // the panel back in.
            DOTween.Kill(transform);
            DOTween.Kill(fillImage);
            transform.DOMove(new Vector3(rectTransform.position.x, -GetComponent<RectTransform>().rect.height * 2, rectTransform.position.z), outDuration).SetEase(Ease.Linear);
        }

        private void RefreshPowerUp(float duration)
        {
            // Tweens on both targets are killed first, so a second grant restarts the countdown
            // from full instead of running alongside the old tweens.
            DOTween.Kill(transform);
            DOTween.Kill(fillImage);

            fillImage.fillAmount = 1;

            // The steps are chained with OnComplete, so the fill only starts draining once the
            // panel has fully arrived and only slides out after the fill reaches 0.
            transform.DOMove(showTarget.position, inDuration).SetEase(Ease.Linear).OnComplete(() =>
            {
                fillImage.DOFillAmount(0, duration).SetEase(Ease.Linear).OnComplete(() =>
                {
                    transform.DOMove(new Vector3(rectTransform.position.x, -GetComponent<RectTransform>().rect.height * 2, rectTransform.position.z), outDuration).SetEase(Ease.Linear);
                });
            });
        }
    }
}
