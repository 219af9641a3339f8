/*
 * Writes the hit count from the manager's hits event into a label.
 */
using UnityEngine;

namespace Advent.Games.SnowballFight.Ui
{
    public class Panel_Hits : MonoBehaviour
    {
        // References
        [Header("References")]
        [SerializeField] private TMPro.TextMeshProUGUI labelHits;

        private void Awake()
        {
            // Subscribing in Awake and unsubscribing in OnDestroy keeps the label updating even
            // while the panel is disabled.
            SnowballFightManager.OnHitsUpdate += SnowballFightManager_OnHitsUpdate;
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnHitsUpdate -= SnowballFightManager_OnHitsUpdate;
        }

        private void SnowballFightManager_OnHitsUpdate(int newScore)
        {
            labelHits?.SetText(newScore.ToString());
        }
    }
}
