/*
 * Switches the cast, reel and super reel buttons between stages: only cast is enabled at start,
 * casting disables it, a completed cast enables both reel buttons, any reel disables them, and a
 * completed catch returns to the start state.
 */
using UnityEngine;
using Advent.Core;

namespace Advent.Games.FishingGame
{
    public class FishingGameUIManager : MonoBehaviour
    {
        [Header("Buttons")]
        [SerializeField] private FishingGameButton castButton;
        [SerializeField] private FishingGameButton reelButton;
        [SerializeField] private FishingGameButton superReelButton;

        void Start()
        {
            EventManager.instance.AddEventListener("FishingGame_Cast_Complete", OnCastComplete);
            EventManager.instance.AddEventListener("FishingGame_Catch_Complete", OnCatchComplete);
            // Listening to the reel event rather than to a button press also disables the buttons
            // for reels dispatched by the super reel hit and failure paths.
            EventManager.instance.AddEventListener("FishingGame_Reel", Reel);

            StartGame();
        }

        public void StartGame()
        {
            castButton.Enable();
            reelButton.Disable();
            superReelButton.Disable();
        }

        /// <summary>
        /// The cast button is enabled again only by StartGame, which runs when a catch completes.
        /// </summary>
        public void Cast()
        {
            castButton.Disable();
            EventManager.instance.DispatchEvent("FishingGame_Cast", null);
        }

        public void Reel(object e)
        {
            reelButton.Disable();
            superReelButton.Disable();
        }

        private void OnCastComplete(object e)
        {
            reelButton.Enable();
            superReelButton.Enable();
        }

        private void OnCatchComplete(object e)
        {
            StartGame();
        }

        void OnDestroy()
        {
            EventManager.instance.RemoveEventListener("FishingGame_Cast_Complete", OnCastComplete);
            EventManager.instance.RemoveEventListener("FishingGame_Catch_Complete", OnCatchComplete);
            EventManager.instance.RemoveEventListener("FishingGame_Reel", Reel);
        }
    }
}
