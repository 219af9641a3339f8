/*
 * Plays sound effects for a chess game by listening to the game manager's new-game, move and
 * game-over events. Each move picks one clip: promotion first, then a capture sound that differs
 * for human and computer movers, else a plain move sound. Capture and mover are read back from the
 * board when the event fires, so the board must already show the move. Game results stop any
 * playing clip before the outcome sound.
 */
using UnityEngine;
using UnityEngine.Events;
using Chess.Core;

namespace Chess.Game
{
    /// <summary>
    /// RequireComponent makes Unity add an AudioSource, so GetComponent in Awake always finds one.
    /// </summary>
    [RequireComponent (typeof (AudioSource))]
    public class AudioManager : MonoBehaviour
    {
        [Header ("Movement")]
        [SerializeField] AudioClip pieceMovement;
        [SerializeField] AudioClip humanCapture;
        [SerializeField] AudioClip computerCapture;
        [SerializeField] AudioClip pawnPromotion;
        [Header ("Results")]
        [SerializeField] AudioClip checkmateResult;
        [SerializeField] AudioClip drawOrLossResult;

        AudioSource audioSource;
        void Awake ()
        {
            audioSource = GetComponent<AudioSource> ();

            // Subscribing in Awake needs GameManager.Instance to be set by then. OnDestroy removes
            // the same three handlers so no callback reaches a destroyed component.
            GameManager.Instance.onNewGameStarted += OnNewGameStarted;
            GameManager.Instance.onMoveMade += OnMoveMade;
            GameManager.Instance.onGameOver += OnGameOver;
        }

        void OnDestroy ()
        {
            GameManager.Instance.onNewGameStarted -= OnNewGameStarted;
            GameManager.Instance.onMoveMade -= OnMoveMade;
            GameManager.Instance.onGameOver -= OnGameOver;
        }

        void OnNewGameStarted ()
        {
            // Stop cuts off any move or result sound still playing from the previous game.
            audioSource.Stop ();
        }

        void OnMoveMade (Move move)
        {
            // Promotion is checked before capture, so a capturing promotion plays only the
            // promotion clip.
            if (move.IsPromotion) {
                Play (pawnPromotion);
            } else {
                // Sound is capture or regular movement
                if (LastMoveWasCapture ()) {
                    Play (LastMoveWasMadeByHuman() ? humanCapture : computerCapture);
                } else {
                    Play (pieceMovement);
                }
            }
        }

        void OnGameOver (GameOverInfo gameOverInfo)
        {
            // Timeout results get no sound
            if (gameOverInfo.result == GameResult.Result.WhiteTimeout || gameOverInfo.result == GameResult.Result.BlackTimeout) {
                // Returning before Stop leaves the last move sound playing.
                return;
            }

            // Clear last move sound
            audioSource.Stop ();

            // The win clip needs a mate, a winner and a human winner. Every other outcome plays
            // drawOrLossResult, including a human being mated and one AI mating another.
            if ((gameOverInfo.result == GameResult.Result.WhiteIsMated || gameOverInfo.result == GameResult.Result.BlackIsMated) && gameOverInfo.hasWinner && WinnerIsHuman(gameOverInfo.winner)) {
                Play (checkmateResult);
            } else {
                Play (drawOrLossResult);
            }
        }

        bool LastMoveWasCapture ()
        {
            if (GameManager.Instance.board.RemovedPieces.Count == 0) {
                return false;
            }
            // Each removed piece records the ply it was taken on. The move was a capture only if
            // the newest entry matches the current ply count: an entry at ply 12 with plyCount 12
            // gives true, and an entry at ply 9 gives false.
            return GameManager.Instance.board.RemovedPieces[GameManager.Instance.board.RemovedPieces.Count - 1].ply == GameManager.Instance.board.plyCount;
        }

        bool LastMoveWasMadeByHuman ()
        {
            // After a move the side to move has switched, so the mover is the other colour. If
            // white is to move, black just moved, and black's player type is checked.
            return (GameManager.Instance.board.IsWhiteToMove ? GameManager.Instance.blackPlayerType : GameManager.Instance.whitePlayerType) == GameManager.PlayerType.Human;
        }

        bool WinnerIsHuman (PieceColour winner)
        {
            return (winner == PieceColour.White) ? GameManager.Instance.whitePlayerType == GameManager.PlayerType.Human : GameManager.Instance.blackPlayerType == GameManager.PlayerType.Human;
        }

        void Play (AudioClip clip)
        {
            // PlayOneShot layers clips instead of replacing them, so quick moves can overlap. Stop
            // ends all of them.
            audioSource.PlayOneShot (clip);
        }
    }
}
