/*
 * Keeps a button interactable only while the ski game controller allows pausing, rechecking that
 * flag every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class DisableButtonIfPausingNotAllowed : MonoBehaviour
    {
        Button button;

        private void Start()
        {
            button = GetComponent<Button>();
        }

        private void Update()
        {
            button.interactable = SkiGameController.instance.PausingAllowed;
        }

    }
}
