/*
 * Opens the journal at its most recent entry when this object's collider is clicked.
 */
using UnityEngine;

namespace Advent.Games.FishingGame
{
    public class JournalButton : MonoBehaviour
    {
        [SerializeField] private FishingGameJournalManager journalManager;

        private void OnMouseUpAsButton()
        {
            journalManager.OpenMostRecentJournalEntry();
        }
    }
}
