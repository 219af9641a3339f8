/*
 * Plays a completion sound when a NonogramGrid reports a solved puzzle: it finds a grid in Awake
 * if none is assigned, subscribes to OnPuzzleSolved in Start, and unsubscribes in OnDestroy.
 */
using Advent.Core;
using UnityEngine;

namespace Advent.Games.Nonogram {
    public class SFXManager : MonoBehaviour {

        [SerializeField]
        private NonogramGrid grid;
        #region SFX
        [Header("General SFX")]
        [SerializeField]
        private AudioClip[] puzzleCompleteSFX;
        #endregion


        void Awake() {
            if (grid == null) {
                grid = FindFirstObjectByType<NonogramGrid>();
            }
        }
        void Start() {
            if (grid != null) {
                grid.OnPuzzleSolved += PlayPuzzleCompleteSFX;
            }
        }
        private void PlayPuzzleCompleteSFX() {
            if (puzzleCompleteSFX != null && puzzleCompleteSFX.Length > 0) {
                // The same clip array is passed as both arguments with the default select mode; a
                // null or empty array plays nothing.
                SFXPlayer.instance.PlaySFXInterruptable(puzzleCompleteSFX, puzzleCompleteSFX, default(SFXPlayer.SelectMode));
            }
        }

        void OnDestroy() {
            if (grid != null) {
                grid.OnPuzzleSolved -= PlayPuzzleCompleteSFX;
            }
        }
    }
}
