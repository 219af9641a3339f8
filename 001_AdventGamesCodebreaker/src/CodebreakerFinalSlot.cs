/*
 * Shows the hidden-code row. Initialize and ResetSlot blank its piece images and cover them fully.
 * RevealSecretCode fills in the code's sprites, triggers a sparkle, drains each cover in turn, and
 * raises ANSWER_REVEALED once the animation and a pause are over; that event is what lets the
 * manager show the end-of-game result.
 */
using System.Collections.Generic;
using Advent.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerFinalSlot : MonoBehaviour
    {
        [SerializeField] List<Image> PieceImages;
        [SerializeField] List<Image> HiddenImages;
        [SerializeField] Sprite emptyImage;
        CodebreakerConfig config;

        [Header("Animation Settings")]
        [SerializeField] private float hiddenRevealDuration = 0.771f;
        [SerializeField] private Animator sparkleAnimator;
        Sequence revealSequence;

        public void Initialize(CodebreakerConfig config)
        {
            this.config = config;
            ResetSlot();
        }

        public void RevealSecretCode(int[] secretCode)
        {
            // Needs at least as many PieceImages as code entries; each code value indexes
            // config.pieceTypes.
            for(int i = 0; i < secretCode.Length; i++)
            {
                PieceImages[i].sprite = GetTypeForPiece(secretCode[i]);
            }
                        
            sparkleAnimator.SetTrigger("Sparkle");

            revealSequence = DOTween.Sequence();
            // Covers drain one after another, not together. With four covers at 0.771 s each plus
            // the 1.5 s pause, ANSWER_REVEALED arrives about 4.58 s after the call.
            for (int i = 0; i < HiddenImages.Count; i++)
            {
                int capturedIndex = i; // Capture index to avoid closure issues
                revealSequence.Append(
                    HiddenImages[capturedIndex].DOFillAmount(0, hiddenRevealDuration)
                        .SetEase(Ease.InOutSine)
                );
            }
            revealSequence.AppendInterval(1.5f);
            revealSequence.AppendCallback(() =>
            {
                EventManager.instance.DispatchEvent(CodebreakerEvents.ANSWER_REVEALED, null);
            });
        }

        private void OnDestroy()
        {
            // A new game destroys this slot; a reveal still running must not end the new game.
            revealSequence?.Kill();
        }

        Sprite GetTypeForPiece(int piece)
        {
            return config.pieceTypes[piece];
        }

        public void ResetSlot()
        {
            foreach (Image image in PieceImages)
            {
                image.sprite = emptyImage;
            }
            foreach(Image image in HiddenImages)
            {
                image.gameObject.SetActive(true);
                // A fill amount of 1 means fully covered; the reveal tweens it down to 0.
                image.fillAmount = 1;
            }
        }
    }
}
