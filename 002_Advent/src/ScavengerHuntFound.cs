/*
 * Marks one scavenger-hunt object as found when clicked. It sets its own visibility from the
 * calendar day and its saved found state, and on the first find it plays an animation and sound
 * and reports to ScavengerHuntTracker.
 */
using UnityEngine;
using Advent.Core;
using TMPro;
using System;

public class ScavengerHuntFound : MonoBehaviour, IAdventEEClickToPlay
{
    public int hideUntilDay;
    public bool DisappearWhenFound = false;
    public bool isFound;
    public ScavengerHuntTracker myTracker;
    public AudioClip mySound;
    public Animator myAnimator;
    public String AnimationPrefix;

    private void Awake()
    {
        // Found state is read in Awake, before Start uses it. Day N maps to tracker index N - 1.
        isFound = myTracker.HasItenBeenFound(hideUntilDay - 1);
    }
    // Start is called before the first frame update
    void Start()
    {
        if (DateModel.instance.CurrentCalendarDay < hideUntilDay)
        {
            gameObject.SetActive(false);
        }
        
            // This runs after the day check, so a found item that does not disappear is shown
            // again even before its day.
            if (isFound && DisappearWhenFound == false)
            {
                gameObject.SetActive(true);
            }
            
        if(DisappearWhenFound == true && isFound == true)
        {
            this.gameObject.SetActive(false);
        }
    }
    public void playEE()
    {
        FoundScavengerItem();
    }
    public void FoundScavengerItem()
    {
        // Only the first find counts; later clicks do nothing.
        if (!isFound)
        {
            Debug.Log("Found Me! " + this.gameObject.name);
            myAnimator.SetTrigger("Found");
            // The state name is the prefix followed by the day number, for example prefix Item and
            // day 3 give Item3.
            myAnimator.Play(AnimationPrefix + hideUntilDay.ToString());
            ScavengerHuntTracker.foundItem(hideUntilDay - 1, this.gameObject.name);
            isFound = true;
            if(mySound)
            {
                playScavengerSound(mySound);
            }
        }
    }

    void playScavengerSound(AudioClip audioClip)
    {
        if (audioClip != null)
        {
            MusicPlayer.instance.sfxPlayer.PlaySFXInterruptable(audioClip);
        }
    }
}
