/*
 * Hides the gallery modal and restarts the idle countdown that later shows the instructions.
 */
using UnityEngine;

public class KaleidoscopeGalleryClose : MonoBehaviour
{
    public GameObject GalleryModal;
    public KaleidoscopeView KaleidoscopeView;

    public void CloseModal()
    {
        GalleryModal.SetActive(false);
        KaleidoscopeView.StartInstructionsCountdown();
    }
}
