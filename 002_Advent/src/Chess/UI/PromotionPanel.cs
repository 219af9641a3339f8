/*
 * Shows a panel that lets the player step through the promotion moves in a PromotionChoice and
 * confirm one. The game manager raises onPromotionChoiceRequested, and Show stores the choice and
 * previews its first move. The arrow buttons cycle the selection with wrap-around, each step
 * updating the piece sprite and asking the choice to highlight that move. Confirm hands the chosen
 * move back to the choice.
 */
using Chess.Core;
using Chess.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Chess.UI {
    public class PromotionPanel : MonoBehaviour
    {
        [Header ("References")]
        [SerializeField] GameObject panelRoot;
        [SerializeField] Button previousButton;
        [SerializeField] Button nextButton;
        [SerializeField] Button confirmButton;
        [SerializeField] Image previewImage;
        [SerializeField] PieceTheme pieceTheme;
        [Header ("Tweakables")]
        [SerializeField] Color promotionSquareHighlightColor = Color.yellow;

        PromotionChoice currentChoice;
        int selectedIndex;

        /// <summary>
        /// Listeners are added once, and the panel starts hidden until a request arrives.
        /// </summary>
        void Awake () {
            previousButton.onClick.AddListener (ShowPreviousPromotion);
            nextButton.onClick.AddListener (ShowNextPromotion);
            confirmButton.onClick.AddListener (ConfirmPromotion);
            Hide ();
        }

        void OnEnable () {
            // Subscription follows the enabled state, so a disabled panel ignores requests.
            GameManager.Instance.onPromotionChoiceRequested += Show;
        }

        void OnDisable () {
            GameManager.Instance.onPromotionChoiceRequested -= Show;
        }

        public void Show (PromotionChoice choice) {
            currentChoice = choice;
            // Each new choice starts at its first move.
            selectedIndex = 0;
            panelRoot.SetActive (true);
            PreviewCurrentPromotion ();
        }

        void Hide () {
            panelRoot.SetActive (false);
        }

        void PreviewCurrentPromotion () {
            Move previewMove = currentChoice.moves[selectedIndex];
            // The piece colour comes from the side to move, which is the promoting side while the
            // choice is pending.
            int previewPiece = Piece.MakePiece (previewMove.PromotionPieceType, GameManager.Instance.board.MoveColour);
            previewImage.sprite = pieceTheme.GetPieceSprite (previewPiece);
            previewImage.enabled = true;
            currentChoice.Preview (previewMove, promotionSquareHighlightColor);
        }

        public void ShowPreviousPromotion () {
            // Adding the length keeps the index non-negative. With 4 moves, index 0 goes to (0 - 1
            // + 4) % 4 = 3.
            selectedIndex = (selectedIndex - 1 + currentChoice.moves.Length) % currentChoice.moves.Length;
            PreviewCurrentPromotion ();
        }

        public void ShowNextPromotion () {
            selectedIndex = (selectedIndex + 1) % currentChoice.moves.Length;
            PreviewCurrentPromotion ();
        }

        public void ConfirmPromotion () {
            Move promotionMove = currentChoice.moves[selectedIndex];
            PromotionChoice choiceToConfirm = currentChoice;
            // The choice is cleared and the panel hidden before Confirm runs. If confirming
            // triggers a new request, the choice that Show stores is then not overwritten.
            currentChoice = null;
            Hide ();
            choiceToConfirm.Confirm (promotionMove);
        }
    }
}
