/*
 * Shows one guess row of the codebreaker board. Chosen pieces fill its image slots in list order,
 * feedback pegs report the score, and the row is tinted while it is the one in play. Initialize
 * must run before SetPiece, because SetPiece reads its sprites from the stored config, and
 * ResetSlot empties the row and removes the tint.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerSlot : MonoBehaviour
    {
        /// <summary>
        /// ActivateSlot tints the row in play with this colour, and ResetSlot gives every row the
        /// inactive colour below.
        /// </summary>
        static Color currentSlotColor = new Color32(231, 229, 221, 255);
        Color inactiveColor = new Color32(220, 218, 198, 255);

        [SerializeField] Image slotImage;

        /// <summary>
        /// A slot counts as free while its sprite is emptyImage, which is the sprite ResetSlot puts
        /// back.
        /// </summary>
        [SerializeField] List<Image> PieceImages;
        [SerializeField] List<Image> PegFBs;
        [SerializeField] Sprite emptyImage;
        [SerializeField] GameObject feedbackParent;
        CodebreakerConfig config;

        public void Initialize(CodebreakerConfig config)
        {
            this.config = config;
            ResetSlot();
        }

        /// <summary>
        /// Black pegs come first, then white. For example, exact 2 and misplaced 1 turn pegs 0 and
        /// 1 black and peg 2 white. The sum must not exceed PegFBs.Count, and pegs past the sum
        /// keep their old state.
        /// </summary>
        public void SetPegs(int exact, int misplaced)
        {
            for(int i = 0; i < exact; i++)
            {
                PegFBs[i].gameObject.SetActive(true);
                PegFBs[i].color = Color.black;
            }
            for (int i = exact; i < exact + misplaced; i++)
            {
                PegFBs[i].gameObject.SetActive(true);
                PegFBs[i].color = Color.white;
            }
        }

        public void SetPiece(int piece)
        {
            // Only the first free slot is filled, and a full row ignores the call.
            foreach(Image img in PieceImages)
            {
                if (img.sprite == emptyImage)
                {
                    img.gameObject.SetActive(true);
                    img.sprite = GetTypeForPiece(piece);
                    return;
                }
            }
        }

        Sprite GetTypeForPiece(int piece)
        {
            return config.pieceTypes[piece];
        }

        public void ActivateSlot()
        {
            slotImage.color = currentSlotColor;
        }

        public void ResetSlot()
        {
            foreach (Image pegImage in PieceImages)
            {
                pegImage.sprite = emptyImage;
            }

            foreach (Image pegImage in PegFBs)
            {
                pegImage.gameObject.SetActive(false);
            }
            slotImage.color = inactiveColor;

        }
    }
}
