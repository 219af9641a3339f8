/*
 * Bundles the candidate promotion moves with three callbacks that Preview, Confirm and Cancel
 * simply forward to.
 */
using System;
using Chess.Core;
using UnityEngine;

namespace Chess.Game {
    public sealed class PromotionChoice {
        /// <summary>
        /// Moves the caller can offer for one promotion, passed back through Preview or Confirm.
        /// </summary>
        public readonly Move[] moves;

        /// <summary>
        /// Each callback may be null, in which case its method does nothing.
        /// </summary>
        private readonly Action<Move, Color> previewMove;
        private readonly Action<Move> confirmMove;
        private readonly Action cancelChoice;

        public PromotionChoice(Move[] moves, Action<Move, Color> previewMove, Action<Move> confirmMove, Action cancelChoice) {
            this.moves = moves;
            this.previewMove = previewMove;
            this.confirmMove = confirmMove;
            this.cancelChoice = cancelChoice;
        }

        public void Preview(Move move, Color highlightColor) {
            previewMove?.Invoke(move, highlightColor);
        }

        public void Confirm(Move move) {
            confirmMove?.Invoke(move);
        }

        public void Cancel() {
            cancelChoice?.Invoke();
        }
    }
}
