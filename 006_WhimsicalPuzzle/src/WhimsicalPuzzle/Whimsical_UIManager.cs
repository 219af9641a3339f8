/*
 * Extends the puzzle UI with an options button that shows and hides together with the rest of the
 * UI. It exposes that switch for onboarding and opens the game-select popup from an event payload.
 * Confirming the exit modal goes back to the last hub.
 */
using Advent.Core;
using Templates.Games.Puzzle;
using TMPro;
using UnityEngine;
using static Templates.Games.Puzzle.TemplatePuzzleEvents;

namespace WhimsicalPuzzle
{
    public class Whimsical_UIManager : Templates.Games.Puzzle.UIManager
    {
       [SerializeField] protected GameObject _optionsButton;
       [SerializeField] private SceneNavigationComponent _sceneNavigation;
       
       public void SetUIActiveForOnboarding(bool active)
       {
           SetUIActive(active);
       }
       protected override void OnShowGameSelectPopup(object e)
       {
           // The payload must be a GameTypeSelectPopupDTO, or the cast throws.
           GameTypeSelectPopupDTO gameTypeSelectPopupDTO = (GameTypeSelectPopupDTO)e;
           _gameSelectPopup.Initialize(gameTypeSelectPopupDTO);
           _gameSelectPopup.Show();
       }
       protected override void SetUIActive(bool active)
       {
           base.SetUIActive(active);
           // The base UI changes first, then the options button follows the same active flag.
           _optionsButton.SetActive(active);
       }

       public override void ShowExitModal()
       {
           _exitModal.SetupModal(() => 
           {
               _sceneNavigation.GoToLastHub();
           }
               ,() => {});
           _exitModal.showModal();
       }
    }
}
