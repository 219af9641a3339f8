/*
 * Supplies the card sprite array for the device, after filling its card-back slots, together with
 * a Cardset loaded from the saved cardset preference.
 */
using UnityEngine;
using SolitaireEngine;
using Advent.Core;

public class SolitaireCardDesignSelector : MonoBehaviour
{
    [Tooltip("Contains all of the card sprites. There should be 56 sprites in this order: 52 cards(Club,Diamond,Heart,Spade: Ace to King for each), [Sprite 52], Placeholder, Card Back Art, [Sprite 55]).")]
    public Sprite[] cardSprites;
    public Sprite[] cardSpritesMobile; 
    public Sprite cardBackArt;
    public Sprite cardShadowPlaceholder;


    public void LoadCardDesigns(SolitaireComponent solitaireComponent, out Sprite[] sprites, out Cardset spriteIndices)
    {
        if (DeviceUtils.isMobile(7))
        {
            sprites = cardSpritesMobile;
        }
        else
        {
            sprites = cardSprites;
        }
        // The chosen array is written in place and needs at least 55 entries. Slot 54 always gets
        // the back art; slot 53 gets the shadow placeholder if one is set, otherwise the back art.
        sprites[53] = cardBackArt;
        sprites[54] = cardBackArt;
        if (cardShadowPlaceholder != null)
        {
            sprites[53] = cardShadowPlaceholder;
        }
        spriteIndices = new Cardset();
        // The stored preference is zero-based, so 0 loads cardset1.
        spriteIndices.LoadIndices("cardset" + (PlayerPrefs.GetInt("cardset", 0) + 1));
    }
}
