/*
 * Turns mouse drags on this object's collider into kaleidoscope twist, plays a click sound as the
 * twist changes, and times when the instructions appear. Unity calls OnMouseDown, OnMouseDrag and
 * OnMouseUp in that order for each drag; each is ignored while the pointer is over UI, except
 * OnMouseUp. The instructions come from a paused, reusable sequence that shows them after
 * instructionsCountdown seconds once StartInstructionsCountdown plays it. Every drag frame pauses
 * that countdown again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;
using Advent.Core;

public class KaleidoscopeView : MonoBehaviour
{
    private Vector3 StartLocation;
    public KaleidoscopeController KaleidoscopeController;

    private float DistanceTraveledX;
    private float DistanceTraveledY;
    private float TotalDist;
    private float LastClickDist;

    public float ClickInterval = 0.2f;
    public float TwistMultiplier = 0.01f;

    public AudioClip ClickSound;

    private Sequence instructionsSequence;
    public float instructionsCountdown = 8f;

    private int SoundCounter;

    public void Start()
    {
        instructionsSequence = DOTween.Sequence();
        instructionsSequence.InsertCallback(instructionsCountdown, KaleidoscopeController.showInstructions);
        // Without auto-kill the sequence stays alive after it ends, so Rewind and Play can reuse
        // it; OnDestroy kills it.
        instructionsSequence.SetAutoKill(false);
        instructionsSequence.Pause();
    }

    public void StartInstructionsCountdown()
    {
        KaleidoscopeController.hideInstructions();
        instructionsSequence.Rewind();
        instructionsSequence.Play();
    }

    public void StopInstructionsCountdown()
    {
        KaleidoscopeController.hideInstructions();
        instructionsSequence.Pause();
    }

    public void OnDestroy() {
        instructionsSequence.Kill();
    }

    public void OnMouseDown()
    {
        if (IsPointerOverUIObject() == false)
        {
            StartLocation = Input.mousePosition;
            KaleidoscopeController.BankTwist();
            LastClickDist = 0;
        }
    }

    public void Update()
    {
        // Counts frames since the last click sound, and OnMouseDrag needs more than 60 before
        // another click. Resetting at 5000 keeps the value bounded.
        SoundCounter += 1;
        if (SoundCounter >= 5000)
        {
            SoundCounter = 0;
        }
    }

    public void OnMouseDrag()
    {
        if (IsPointerOverUIObject() == false)
        {
            KaleidoscopeController.Dragging = true;
            DistanceTraveledX = (StartLocation.x - Input.mousePosition.x);
            DistanceTraveledY = (StartLocation.y - Input.mousePosition.y);
            // Offsets are measured from the drag start. Example: start (100,100), now (50,80):
            // (50+20)*0.01 = 0.7. Moves up-left and down-right cancel out, e.g. (-20)+20 = 0.
            TotalDist = (DistanceTraveledX + DistanceTraveledY) * TwistMultiplier;

            // "clicking" sound
            if (Mathf.Abs(TotalDist - LastClickDist) >= ClickInterval && SoundCounter > 60)
            {
                SFXPlayer.instance.PlayOneShotOverlap(ClickSound, true);
                LastClickDist = TotalDist;
                SoundCounter = 0;
            }

            KaleidoscopeController.SetNewTwist(TotalDist);
            StopInstructionsCountdown();
        }
    }

    public void OnMouseUp()
    {
        // Not gated by the UI check, so Dragging is always cleared and the controller stops
        // pushing twist.
        KaleidoscopeController.Dragging = false;
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
