/*
 * Event-name keys for the puzzle's event manager, each built with nameof as
 * "TemplatePuzzleEvents.FieldName", so renaming a field also changes the key that listeners match.
 */
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public static class TemplatePuzzleEvents
    {
        public static string ShowGameSelectPopup = $"{nameof(TemplatePuzzleEvents)}.{nameof(ShowGameSelectPopup)}";
        public static string ShowGameFinishedPopup = $"{nameof(TemplatePuzzleEvents)}.{nameof(ShowGameFinishedPopup)}";
        public static string ShowGameOptionsPopup = $"{nameof(TemplatePuzzleEvents)}.{nameof(ShowGameOptionsPopup)}";
        /// <summary>
        /// Payloads in the shown code: ShowGameSelectPopup carries a GameTypeSelectPopupDTO,
        /// ShowGameFinishedPopup a GameEndPopupDTO, PlayStateStarted a GameTypeAssetsDTO;
        /// PlayStateEnded carries null.
        /// </summary>
        public static string PlayStateStarted = $"{nameof(TemplatePuzzleEvents)}.{nameof(PlayStateStarted)}";
        public static string PlayStateEnded = $"{nameof(TemplatePuzzleEvents)}.{nameof(PlayStateEnded)}";
        public static string ShowHintImage = $"{nameof(TemplatePuzzleEvents)}.{nameof(ShowHintImage)}";
        public static string FlashHintImage = $"{nameof(TemplatePuzzleEvents)}.{nameof(FlashHintImage)}";
        public static string PuzzlePieceDragStarted = $"{nameof(TemplatePuzzleEvents)}.{nameof(PuzzlePieceDragStarted)}";
        public static string PuzzlePieceDragEnded = $"{nameof(TemplatePuzzleEvents)}.{nameof(PuzzlePieceDragEnded)}";
        public static string PuzzlePieceRotation = $"{nameof(TemplatePuzzleEvents)}.{nameof(PuzzlePieceRotation)}";

        public static string PlaySoundClip = $"{nameof(TemplatePuzzleEvents)}.{nameof(PlaySoundClip)}";
    }
}
