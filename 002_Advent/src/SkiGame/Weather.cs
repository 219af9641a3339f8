using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class Weather : MonoBehaviour
    {
        public ParticleSystem snow;

        /// <summary>
        /// The handlers are added in Awake and removed in OnDisable. After a disable and re-enable
        /// the object stays unsubscribed.
        /// </summary>
        private void Awake()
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
