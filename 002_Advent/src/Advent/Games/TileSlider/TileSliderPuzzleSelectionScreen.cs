/*
 * Shows or hides its own GameObject, then raises the matching UnityEvent.
 */
using UnityEngine.Events;
using UnityEngine;

namespace Advent.Games.TileSlider
{
    public class TileSliderPuzzleSelectionScreen : MonoBehaviour
    {
        public UnityEvent OnShow, OnHide;
        public void Show()
        {
            gameObject.SetActive(true);
            OnShow.Invoke();
        }
        public void Hide()
        {
            gameObject.SetActive(false);
            OnHide.Invoke();
        }
    }
}
