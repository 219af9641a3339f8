/*
 * Ties the Menu pause reason to this object being active: enabling adds it and disabling removes
 * it. Nothing happens unless the current controller is a BoatGameController.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class BoatGamePauseTrigger : MonoBehaviour
    {
        void OnEnable()
        {
            var boatController = SkiGameController.instance as BoatGameController;
            if (!boatController) return;
            boatController.PauseGame(BoatPauseReason.Menu);
        }

        void OnDisable()
        {
            var boatController = SkiGameController.instance as BoatGameController;
            if (!boatController) return;
            boatController.UnpauseGame(BoatPauseReason.Menu);
        }
    }
}
