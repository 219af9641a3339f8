/*
 * Puts this entry's sprite on the kaleidoscope image, closes the gallery modal, and restarts the
 * idle countdown before the instructions show again.
 */
using UnityEngine;

public class KaleidoscopeGalleryPick : MonoBehaviour
{
    public Sprite myImage;
    public SpriteRenderer KaleidoscopeImage;
    public GameObject GalleryModal;
    public KaleidoscopeView KaleidoscopeView;

    public void SetKaleidoscopeImage()
    {
        KaleidoscopeImage.sprite = myImage;
        GalleryModal.SetActive(false);
        KaleidoscopeView.StartInstructionsCountdown();
    }
}
