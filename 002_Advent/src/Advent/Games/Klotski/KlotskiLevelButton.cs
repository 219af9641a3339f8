/*
 * Fills one level-select button: both number labels get the level number, and each pair of objects
 * is toggled so exactly one of LockedOverlay or CompletedOverlay, and exactly one of
 * CompletedStart or UncompletedStart, is active.
 */
using TMPro;
using UnityEngine;

namespace Advent.Games.Klotski
{
    public class KlotskiLevelButton : MonoBehaviour
    {
        public TextMeshProUGUI LevelNumber;
        public TextMeshProUGUI LevelNumber_Locked;

        public GameObject LockedOverlay;
        public GameObject CompletedOverlay;

        public GameObject CompletedStart;
        public GameObject UncompletedStart;

        public void Setup(int level, bool isLocked, bool isCompleted)
        {
            LevelNumber.text = level.ToString();
            LevelNumber_Locked.text = level.ToString();
            this.LockedOverlay.SetActive(isLocked);
            this.CompletedOverlay.SetActive(!isLocked);
            this.CompletedStart.SetActive(isCompleted);
            this.UncompletedStart.SetActive(!isCompleted);
        }
    }

}
