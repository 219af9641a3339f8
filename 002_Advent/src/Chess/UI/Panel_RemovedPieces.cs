/*
 * Fills a row of sprite slots with the captured pieces of one colour, in the order the board
 * reports them. New captures are appended when the board raises PieceRemoved, an undo rebuilds the
 * row from the board's full removed list, and a new game empties it. Captures beyond the number of
 * slots are still kept in registeredRemovedPieces but get no sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using Chess.Core;
using Chess.Game;

namespace Chess.UI
{
    public class Panel_RemovedPieces : MonoBehaviour
    {
        [SerializeField] private PieceColour trackedColour;
        [SerializeField] private PieceTheme pieceTheme;
        [SerializeField] private List<SpriteRenderer> pieceSlots = new();
        /// <summary>
        /// Grows with every registered piece, including pieces that found no free slot.
        /// </summary>
        [SerializeField] private List<RemovedPiece> registeredRemovedPieces = new();

        private bool subscribed;
        /// <summary>
        /// Index of the next empty slot; slots are filled in list order starting from 0.
        /// </summary>
        private int nextSlotIndex;

        private void Awake()
        {
            Clear();
        }

        private void OnEnable()
        {
            GameManager.Instance.onNewGameStarted += OnNewGameStarted;
            GameManager.Instance.onMoveUndone += OnMoveUndone;
            GameManager.Instance.board.PieceRemoved += OnPieceRemoved;
            // OnDisable unsubscribes only when this flag shows the handlers were added.
            subscribed = true;
        }

        private void OnDisable()
        {
            if (!subscribed)
            {
                return;
            }

            GameManager.Instance.onNewGameStarted -= OnNewGameStarted;
            GameManager.Instance.onMoveUndone -= OnMoveUndone;
            GameManager.Instance.board.PieceRemoved -= OnPieceRemoved;
            subscribed = false;
        }

        private void OnNewGameStarted()
        {
            Clear();
        }

        private void OnMoveUndone()
        {
            // An undo can give back a captured piece, so the row is rebuilt from the board's
            // current list rather than removing a single entry.
            Clear();

            foreach (RemovedPiece removedPiece in GameManager.Instance.board.RemovedPieces)
            {
                if (removedPiece.pieceColour == trackedColour)
                {
                    RegisterRemovedPiece(removedPiece);
                }
            }
        }

        private void OnPieceRemoved(PieceColour pieceColour, PieceType pieceType)
        {
            if (pieceColour != trackedColour)
            {
                return;
            }

            IReadOnlyList<RemovedPiece> removedPieces = GameManager.Instance.board.RemovedPieces;
            // Takes the board's newest removed entry rather than the event's colour and type, so
            // the stored record is the board's own.
            RegisterRemovedPiece(removedPieces[removedPieces.Count - 1]);
        }

        private void RegisterRemovedPiece(RemovedPiece removedPiece)
        {
            registeredRemovedPieces.Add(removedPiece);

            // When every slot is used, the piece is recorded but not drawn.
            if (nextSlotIndex >= pieceSlots.Count)
            {
                return;
            }

            SpriteRenderer slot = pieceSlots[nextSlotIndex];
            slot.sprite = pieceTheme.GetPieceSprite(removedPiece.piece);
            slot.enabled = true;
            nextSlotIndex++;
        }

        private void Clear()
        {
            registeredRemovedPieces.Clear();
            nextSlotIndex = 0;

            for (int i = 0; i < pieceSlots.Count; i++)
            {
                pieceSlots[i].sprite = null;
                pieceSlots[i].enabled = false;
            }
        }
    }
}
