using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.SnowballFight
{
    /// <summary>
    /// Pauses the game while onboarding runs and resumes it when onboarding closes.
    /// </summary>
    public class SnowballFight_OnboardingStepRule : StepRules
    {
        [Header("References")]
        [SerializeField] private GameObject tapScreenToStartGameObject;
        [SerializeField] private ExpandUI expandUiMenu;
        
        public override void CloseOnboarding()
        {
            // Both branches unpause; the branch only decides whether the start screen shows.
            if (SnowballFightManager.Instance.GameStarted)
            {
                SnowballFightManager.Instance.TogglePause(false);
            }
            else
            {
                // The game hasnt started but the player already played the game, so we
                // simply make the start screen visible ang get the final user input from there.
                tapScreenToStartGameObject.SetActive(true);
                SnowballFightManager.Instance.TogglePause(false);
            }
            
            // Collapses the expanded menu after the onboarding closes.
            expandUiMenu.forceExpandUI(false);
        }

        /// <summary>
        /// A game that has not started is left alone, which keeps it on its start screen.
        /// </summary>
        public override void PrepareOnboarding()
        {
            // if -for some reason- the onboarding gets trigger when the game is running, we 
            // pause the game.
            if (SnowballFightManager.Instance.GameStarted)
            {
                SnowballFightManager.Instance.TogglePause(true);
            }
        }

        public override void ApplySpecialStepRule(int stepNumber)
        {
        }
    }
}
