using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class Weather : MonoBehaviour
    {
        public ParticleSystem snow;

        /// <summary>
        /// The handlers are added in OnEnable and removed in OnDisable, so a re-enabled object is
        /// subscribed again.
        /// </summary>
        private void OnEnable()
        {
            SkiGameController.OnPaused += Pause;
            SkiGameController.OnUnpaused += Unpause;
        }

        private void OnDisable()
        {
            SkiGameController.OnPaused -= Pause;
            SkiGameController.OnUnpaused -= Unpause;
        }

        private void Pause()
        {
            snow.Pause();
        }

        private void Unpause()
        {
            snow.Play();
        }
    }
}
