/*
 * Switches the gallery's active state, and in either direction pauses the countdown and hides the
 * instructions.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class KaleidoscopeGallery : MonoBehaviour
{
    public GameObject Gallery;
    public KaleidoscopeView KaleidoscopeView;

    public void ToggleGallery()
    {
        Gallery.SetActive(!Gallery.activeSelf);
        KaleidoscopeView.StopInstructionsCountdown();
    }
}
