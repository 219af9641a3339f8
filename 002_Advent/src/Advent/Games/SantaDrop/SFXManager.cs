/*
 * Plays SantaDrop sound effects in response to game events. It subscribes in Start to static
 * events on GameManager and PieceDropper and removes the same five handlers in OnDestroy. Piece
 * combinations and drops are played as one-shots, while game start, game over and warning sounds
 * go through the interruptable path of SFXPlayer. Any clip left unassigned is skipped silently.
 */
using UnityEngine;
using Advent.Core;

namespace Advent.Games.SantaDrop
{
    [RequireComponent(typeof(AudioSource))]
    public class SFXManager : MonoBehaviour
    {
        private AudioSource audioSource;

        [Header("Piece SFX")]
        [SerializeField] private AudioClip PieceCombinationSFX;
        [SerializeField] private AudioClip SantaCreationSFX;
        [SerializeField] private AudioClip FreePieceCombinationSFX;
        [SerializeField] private AudioClip PieceDroppedSFX;

        [Header("General SFX")]
        [SerializeField] private AudioClip OnGameStartSFX;
        [SerializeField] private AudioClip OnGameEndSFX;
        [SerializeField] private AudioClip OnGameWarningSFX;

        private void Start()
        {
            audioSource = GetComponent<AudioSource>();
            GameManager.OnPieceCombination += PlayPieceCombinationSFX;
            GameManager.OnNewGame += PlayGameStartSFX;
            GameManager.OnGameOver += PlayGameOverSFX;
            GameManager.OnGameWarning += PlayGameWarningSFX;
            PieceDropper.onPieceDropped += PlayPieceDroppedSFX;
        }

        /// <summary>
        /// The newPieceType check comes first, so a combination with pieceType -1 and newPieceType
        /// 10 still plays SantaCreationSFX.
        /// </summary>
        private void PlayPieceCombinationSFX(int pieceType, int newPieceType)
        {
            if (newPieceType == 10)
                PlaySFX(SantaCreationSFX);
            else if (pieceType == -1)
                PlaySFX(FreePieceCombinationSFX);
            else
                PlaySFX(PieceCombinationSFX);
        }

        private void PlayPieceDroppedSFX(GamePiece gamePiece) => PlaySFX(PieceDroppedSFX);
        private void PlayGameStartSFX() => PlaySFXInterruptable(OnGameStartSFX);
        private void PlayGameOverSFX() => PlaySFXInterruptable(OnGameEndSFX);
        private void PlayGameWarningSFX() => PlaySFXInterruptable(OnGameWarningSFX);

        public void PlaySFX(AudioClip clip)
        {
            if (clip != null)
                SFXPlayer.instance.PlayOneShot(clip);
        }

        public void PlaySFXInterruptable(AudioClip clip)
        {
            if (clip != null)
                SFXPlayer.instance.PlaySFXInterruptable(clip, clip);
        }

        private void OnDestroy()
        {
            // The events are static, so without these removals they would keep calling handlers on
            // this destroyed object.
            GameManager.OnPieceCombination -= PlayPieceCombinationSFX;
            GameManager.OnNewGame -= PlayGameStartSFX;
            PieceDropper.onPieceDropped -= PlayPieceDroppedSFX;
            GameManager.OnGameOver -= PlayGameOverSFX;
            GameManager.OnGameWarning -= PlayGameWarningSFX;
        }
    }
}
