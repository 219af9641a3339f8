/*
 * Drives one board row. While active, it drops each chosen piece into the selected position with
 * an animation, reports it as PIECE_SET, and moves the selection on. Once every position holds a
 * piece, it shows a pulsing submit button. Submitting deactivates the row and raises SUBMIT_GUESS.
 * The board then calls SetPegs, which animates the red and white pegs in turn and raises
 * GO_NEXT_ATTEMPT at the end. A pulsing highlight marks the selected position while the row is
 * active. Running tweens are completed when the row is reset and killed when it is destroyed.
 */
using Advent.Core;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.Codebreaker
{
    /// <summary>
    /// Payload of PIECE_SET: the position within the row and the chosen piece index.
    /// </summary>
    public class PieceSetEvent
    {
        public int SlotIndex { get; private set; }
        public int PieceType { get; private set; }

        public PieceSetEvent(int slotIndex, int pieceType)
        {
            SlotIndex = slotIndex;
            PieceType = pieceType;
        }
    }

    public class CodebreakerSlot : MonoBehaviour
    {
        private float pegRevealDelay = 0.625f;
        [SerializeField]
        private List<Animator> pegs = null;
        [SerializeField]
        private List<Image> PieceImages = null;
        [SerializeField]
        private Button submitButton = null;
        [SerializeField]
        private GameObject slotHighlight = null;
        private Vector3 highlightOffset = new Vector3(0f, -50f, 0f);
        private float highlightScale = 1.1f;
        private float highlightAnimationDuration = 0.6666667f;
        private float submitScale = 1.067f;
        private float submitAnimationDuration = 0.8333333f;
        private Color hiddenColor = new Color(1f, 1f, 1f, 0.25f);
        private Vector3 largeScale = new Vector3(1.386f, 1.386f, 1f);
        private float yOffset = 70f;
        private float colorFadeIn = 0.125f;
        private float movementAnimationDuration = 0.25f;
        [SerializeField]
        private Sprite emptyImage = null;
        [HideInInspector]
        public bool isActive = false;

        private CodebreakerConfig config;
        /// <summary>
        /// Position in the row that the next piece fills; it wraps around after the last one.
        /// </summary>
        private int selectedSlotIndex = 0;

        // Tweens
        private Tween highlightTween = null;
        private Tween submitButtonTween = null;
        private Sequence pegSequence;

        public void Initialize(CodebreakerConfig config)
        {
            this.config = config;
            ResetSlot();
        }

        public void ActivateSlot()
        {
            isActive = true;
            selectedSlotIndex = 0;
            UpdateHighlight();
        }

        public void DeactivateSlot()
        {
            isActive = false;
            UpdateHighlight();
        }

        public void SetPiece(int piece)
        {
            if (isActive)
            {
                SetPieceAnimation(piece);
                EventManager.instance.DispatchEvent(CodebreakerEvents.PIECE_SET, new PieceSetEvent(selectedSlotIndex, piece));
                // The row is ready only when no image still shows emptyImage. Filled positions can
                // still be replaced by clicking them and placing another piece.
                bool isReady = true;
                foreach (Image img in PieceImages)
                {
                    if (img.sprite == emptyImage)
                    {
                        isReady = false;
                        break;
                    }
                }
                ToggleSubmitButton(isReady);
                // UpdateHighlight runs before the index advances. The highlight is moved by a
                // coroutine that reads selectedSlotIndex only after it yields, so it lands on the
                // next position.
                UpdateHighlight();
                // With four positions, placing a piece at index 3 wraps the selection back to 0.
                selectedSlotIndex = (selectedSlotIndex + 1) % PieceImages.Count;
            }
        }

        private void SetPieceAnimation(int piece)
        {
            int capturedIndex = selectedSlotIndex;
            Image image = PieceImages[capturedIndex];
            RectTransform recTransform = image.gameObject.GetRectTransform();

            // Complete any existing tweens on the RectTransform
            recTransform.DOKill(true);
            // Complete any existing tweens on the Image
            image.DOKill(true);

            // The DOKill(true) calls above complete earlier tweens, which puts the image back at
            // its resting height before that height is read here. Otherwise a quick second
            // placement would take a mid-drop height as rest and leave the piece raised.
            float startingPosY = recTransform.anchoredPosition.y;
            image.color = hiddenColor;
            image.sprite = GetTypeForPiece(piece);

            // Example: with resting y 0, the piece starts at 70 and drops to 0 over 0.25 s.
            // Meanwhile its scale shrinks from 1.386 to its current size, and its alpha rises from
            // 0.25 to 1 in 0.125 s.
            recTransform.anchoredPosition = new Vector2(recTransform.anchoredPosition.x, startingPosY + yOffset);
            recTransform.DOAnchorPosY(startingPosY, movementAnimationDuration);
            recTransform.DOScale(largeScale, movementAnimationDuration).From();
            image.DOFade(1f, colorFadeIn);
        }

        private Sprite GetTypeForPiece(int piece)
        {
            return config.pieceTypes[piece];
        }

        /// <summary>
        /// Pegs fill in order: the first exact ones turn red and the next misplaced ones white,
        /// each followed by a 0.625 s pause; the rest stay unchanged. Example: exact 1 and
        /// misplaced 2 on four pegs fire red at 0 s, white at 0.625 s and 1.25 s, then
        /// GO_NEXT_ATTEMPT at 1.875 s.
        /// </summary>
        public void SetPegs(int exact, int misplaced)
        {
            submitButton.interactable = false;
            submitButton.gameObject.SetActive(false);
            pegSequence = DOTween.Sequence();
            for (int i = 0; i < pegs.Count; i++)
            {
                // Each callback needs its own copy of the index, because the for variable is
                // shared across iterations.
                int index = i;
                if (i < exact)
                {
                    pegSequence.AppendCallback(() => pegs[index].SetTrigger("Trigger_Red"));
                    pegSequence.AppendInterval(pegRevealDelay);
                }
                else if (i < exact + misplaced)
                {
                    pegSequence.AppendCallback(() => pegs[index].SetTrigger("Trigger_White"));
                    pegSequence.AppendInterval(pegRevealDelay);
                }
            }
            pegSequence.AppendCallback(() => EventManager.instance.DispatchEvent(CodebreakerEvents.GO_NEXT_ATTEMPT));
        }

        /// <summary>
        /// Lets the player pick which position the next piece fills.
        /// </summary>
        public void SlotClicked(int slot)
        {
            if (isActive)
            {
                selectedSlotIndex = slot;
                UpdateHighlight();
            }
        }

        public void SubmitGuess()
        {
            if (isActive)
            {
                // Deactivating first stops later pieces or clicks from changing this row while the
                // guess is scored.
                DeactivateSlot();
                EventManager.instance.DispatchEvent(CodebreakerEvents.SUBMIT_GUESS);
            }
        }

        public void ResetSlot()
        {
            // Complete any existing tweens on PieceImages
            for (int i = 0; i < PieceImages.Count; i++)
            {
                Image image = PieceImages[i];
                // Completing in-flight drop tweens restores position, scale and alpha before the
                // image is cleared.
                image.rectTransform.DOKill(true);
                image.DOKill(true);
                image.sprite = emptyImage;
                image.color = UnityEngine.Color.white;
            }

            ToggleSubmitButton(false);
            UpdateHighlight();
        }

        /// <summary>
        /// The looped pulse is created only once while the button is shown. Hiding kills it and
        /// resets the scale, so the next show starts from size 1.
        /// </summary>
        private void ToggleSubmitButton(bool enabled)
        {
            if (submitButton != null)
            {
                submitButton.interactable = enabled;
                submitButton.gameObject.SetActive(enabled);

                if (enabled)
                {
                    if (submitButtonTween == null)
                    {
                        submitButtonTween = submitButton.transform.DOScale(submitScale, submitAnimationDuration)
                            .SetEase(Ease.InOutSine)
                            .SetLoops(-1, LoopType.Yoyo);
                    }
                }
                else
                {
                    if (submitButtonTween != null)
                    {
                        submitButtonTween.Kill();
                        submitButtonTween = null;
                    }
                    submitButton.transform.localScale = Vector3.one;
                }
            }
        }

        private void UpdateHighlight()
        {
            if (slotHighlight == null)
            {
                return;
            }

            if (isActive)
            {
                // Repeated calls keep the existing pulse rather than stacking new ones; only the
                // position is updated each time.
                if (highlightTween == null)
                {
                    highlightTween = slotHighlight.transform.DOScale(highlightScale, highlightAnimationDuration)
                        .SetEase(Ease.InOutSine)
                        .SetLoops(-1, LoopType.Yoyo);
                }
                StartCoroutine(MoveHighlight());
            }
            else
            {
                if (highlightTween != null)
                {
                    highlightTween.Kill();
                    highlightTween = null;
                }
                slotHighlight.transform.localScale = Vector3.one;
            }

            slotHighlight.SetActive(isActive);
        }

        private IEnumerator MoveHighlight()
        {
            // A zero-second wait still defers the move to a later frame, after the caller has
            // updated selectedSlotIndex.
            yield return new WaitForSeconds(0f);
            slotHighlight.transform.localPosition =
                PieceImages[selectedSlotIndex].transform.localPosition +
                highlightOffset;
        }

        private void OnDestroy()
        {
            // Kill tweens
            foreach (Image image in PieceImages)
            {
                // Passing false stops these tweens without jumping to their end values.
                image.rectTransform.DOKill(false);
                image.DOKill(false);
            }

            // Kill highlight tween
            if (highlightTween != null)
            {
                highlightTween.Kill();
                highlightTween = null;
            }

            // Kill submit button tween
            if (submitButtonTween != null)
            {
                submitButtonTween.Kill();
                submitButtonTween = null;
            }

            // Kill peg sequence if running
            if (pegSequence != null)
            {
                pegSequence.Kill(false);
                pegSequence = null;
            }
        }
    }
}
