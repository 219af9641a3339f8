using Advent.Core;
using UnityEngine;

namespace Advent.Tangrams
{
    /// <summary>
    /// Back button shared by the puzzle list and an open puzzle.
    /// </summary>
    public class Button_Back : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private GameObject panelLevelLoader;
        [SerializeField]
        private GameObject panelConfirmation;

        [SerializeField]
        private SceneNavigationComponent sceneNavigationComponent;

        //---------------------------------------------------------------------

        public void OnBackButtonPress()
		{
            // Inside a puzzle the button only opens the confirmation panel; leaving to the hub
            // happens only from the list.
            if (!panelLevelLoader.activeSelf)
            {
                // If the level loader is NOT open, then that means we are in a tangram.
                panelConfirmation.SetActive(true);
                return;
            }

            sceneNavigationComponent.GoToLastHub();
        }
	}
}
