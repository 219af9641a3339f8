/*
 * Lets one walker from a group walk at a time. Start picks a shared state, then SendOutNewWalker
 * plays a random walker from the list. When that walker finishes its pause, its resumeWalk calls
 * DelayedStart, which waits a random time from loopPauseRange before sending out the next walker.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class WalkerSequencer : MonoBehaviour
{


    public List<Walker> WalkingPeople;
    public Vector2 loopPauseRange = new Vector2(0f, 0f);

    public bool AlwaysTheSame;

    public int TotalWalkerOptions;

    public int CurrentPick;

    public bool SpecificStart = true;
    public string SpecificScene;

    public void Start()
    {
       
       
        CurrentPick = Random.Range(0, TotalWalkerOptions);

        // The first walker waits only when a nonzero pause range is set and no specific start is
        // requested.
        if (loopPauseRange.x + loopPauseRange.y > 0 && SpecificStart == false)
        {
            DelayedStart();
                
        }
        else
        {
            SendOutNewWalker();
        }
    }
   
    public void DelayedStart()
    {
        this.transform.DOMoveZ(1, Random.Range(loopPauseRange.x, loopPauseRange.y)).OnComplete(SendOutNewWalker);
    }
    public void SendOutNewWalker()
    {
        int choice;
        choice = Random.Range(0, WalkingPeople.Count);

		// The specific-frame start is used once, only when the last visited scene matches
		// SpecificScene, and is then cleared.
		if (SpecificStart == true && PlayerPrefs.GetString("LAST_SCENE_VISIT") == SpecificScene)
		{
           WalkingPeople[choice].StartOnSpecificFrame();
            SpecificStart = false;
        }
		else
		{
            WalkingPeople[choice].PlayWalker();
        }

        if (AlwaysTheSame == true)
        {
            WalkingPeople[choice].myAnimator.SetInteger("CurrentWalker", CurrentPick);
            WalkingPeople[choice].myAnimator.SetTrigger("SwitchWalker");
        }
    }
}
