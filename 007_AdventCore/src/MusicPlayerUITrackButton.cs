/*
 * Holds the button, title text and background image of one track-list entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    public class MusicPlayerUITrackButton : MonoBehaviour
    {
        public Button button;
        public TextMeshProUGUI title;
        public Image background;
    }
}
