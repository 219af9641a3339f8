/*
 * Fades this object's CanvasGroup in or out when the scavenger-hunt event fires for the matching
 * day. Awake makes sure a CanvasGroup exists and starts it at the opposite alpha. A fade-in waits
 * for a delay before it starts; a fade-out starts at once.
 */
using UnityEngine;
using Advent.Core;
using Advent.Core.Books;
using System;
using DG.Tweening;

public class SetVisibilityOnPageCompleteDelayed : SetVisibilityOnPageComplete //Must inherit from SetVisibilityOnPageComplete, NOT SetWithinPage
{
    public float sequenceDelay;
    private CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        if (!canvasGroup)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        canvasGroup.alpha = setVisible ? 0 : 1;

        EventManager.instance.AddEventListener("ScavengerHunt_OnClickedAllImagesForDay", OnPageCompleteDelayed);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("ScavengerHunt_OnClickedAllImagesForDay", OnPageCompleteDelayed);
    }

    void OnPageCompleteDelayed(System.Object e)
    {
        // The payload must be an (int, bool) tuple; any other type fails this cast.
        var (_day, complete) = ((int, bool))e;
        if (_day != day) return;

        var duration = complete ? 1 : 0;
        // Example: complete is true and sequenceDelay is 0.5, so a 1-second fade-in starts after
        // 1.5 seconds. When complete is false, duration is 0 and the alpha jumps at once.
        var delay = complete ? duration + sequenceDelay : 0;

        // Earlier fades on this group are killed first so they do not compete.
        DOTween.Kill(canvasGroup);
        if (setVisible)
        {
            canvasGroup.DOFade(1, duration).SetDelay(delay);
        }
        else
        {
            canvasGroup.DOFade(0, duration);
        }
    }
}
