/*
 * Shows the current score by writing each value from the manager's score event into a text label.
 * It subscribes in Awake and unsubscribes in OnDestroy.
 */
using TMPro;
using UnityEngine;

namespace Advent.Games.SnowballFight.Ui
{
    public class Panel_Score : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private TextMeshProUGUI labelScore = null;

        private void Awake()
        {
            SnowballFightManager.OnScoreUpdate += SnowballFightManager_OnScoreUpdate;
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnScoreUpdate -= SnowballFightManager_OnScoreUpdate;
        }

        private void SnowballFightManager_OnScoreUpdate(int newScore)
        {
            labelScore?.SetText($"{newScore}");
        }
    }
}
