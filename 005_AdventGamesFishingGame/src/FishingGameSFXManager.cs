/*
 * Turns fishing game events into sound: Start registers one listener per sound event, and each
 * listener plays its assigned clip through the shared SFX player.
 */
using UnityEngine;
using Advent.Core;

namespace Advent.Games.FishingGame
{
    public class FishingGameSFXManager : MonoBehaviour
    {
        [SerializeField] private AudioClip activateSuperReel;
        [SerializeField] private AudioClip fishBite;
        [SerializeField] private AudioClip cast;
        [SerializeField] private AudioClip reel;
        [SerializeField] private AudioClip splash;

        [SerializeField] private AudioClip superReelHit;
        [SerializeField] private AudioClip superReelMiss;
        [SerializeField] private AudioClip catchNotification;
        [SerializeField] private AudioClip fishCatch;

        private void Start()
        {
            // Shares the super reel start event with the game manager, which picks the reward on
            // the same event, so the activation sound accompanies that step.
            EventManager.instance.AddEventListener("FishingGame_Start_Super_Reel", (object e) => { PlaySFX(activateSuperReel); });
            EventManager.instance.AddEventListener("FishingGame_Fish_Bite_SFX", (object e) => { PlaySFX(fishBite); });
            // Catch and bite sounds are driven by their own _SFX events, not by the gameplay
            // events with similar names.
            EventManager.instance.AddEventListener("FishingGame_Catch_SFX", (object e) => { PlaySFX(fishCatch); });
            EventManager.instance.AddEventListener("FishingGame_Reel_SFX", (object e) => { PlaySFX(reel); });
            EventManager.instance.AddEventListener("FishingGame_Splash_SFX", (object e) => { PlaySFX(splash); });
            EventManager.instance.AddEventListener("FishingGame_Super_Reel_Hit", (object e) => { PlaySFX(superReelHit); });
            EventManager.instance.AddEventListener("FishingGame_Super_Reel_Miss", (object e) => { PlaySFX(superReelMiss); });
            EventManager.instance.AddEventListener("FishingGame_Catch_Notification", (object e) => { PlaySFX(catchNotification); });
        }

        /// <summary>
        /// Null clips are skipped, so leaving a clip unassigned silences its event.
        /// </summary>
        private void PlaySFX(AudioClip clip)
        {
            if(clip != null)
            {
                SFXPlayer.instance.PlaySFXInterruptable(clip, null);
            }
        }
    }
}
