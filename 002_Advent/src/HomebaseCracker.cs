using System.Collections.Generic;
using UnityEngine;
using Advent.Core;
using FTRuntime;
using TMPro;

/// <summary>
/// Drives the Crackers In The Cottage Easter Egg in the Evermore Homebase.
/// </summary>
public class HomebaseCracker : MonoBehaviour, IAdventEEClickToPlay, InteractiveObject
{
    // The SwfClipController used for the Cracker Pulling animation.
    public SwfClipController SWFClip;

    public GameObject upsellModal;

    public ScrollCameraTo ScrollScript;

    // The actual Animator that controls the cracker.
    public Animator CrackercardAnimator;

    /// <summary>
    /// Data persistence manager used for storing and loading the states of interactive objects for the current user.
    /// </summary>
    [SerializeField]
    protected InteractiveObjectDataManager dataManager;

    // Jokes that come from the Cracker.
    public List<string> Jokes;

    public TextMeshPro JokeText;

    public ScrollingSceneCamera myCamera;

    // User defined Hide until Day
    public int hideUntilDay = 25;

    // Start is called before the first frame update
    void Start()
    {
        int today = DateModel.instance.CurrentCalendarDay;
        bool showIt = false;
        // Visible only from hideUntilDay onward. For example, with 25 it appears on day 25 and
        // later.
        if (today >= hideUntilDay)
        {
            showIt = true;
        }
        gameObject.SetActive(showIt);
    }

    public  void playEE()
    {
        // If the cracker hasn't been unlocked yet.
        if (!AccessControl.FullCalendarExperienceUnlocked())
        {
            // And it would unlock after the end of the Freemium Period.
            if (hideUntilDay > AccessControl.FinalFreemiumDay)
            {
                // Spawn the Upsell Modal.
                Instantiate(upsellModal);
                // Then end early, do not play animation.
                return;
            }
        }
        // Populate the joke TextMeshPro
        GenerateJoke();

        // Play the Cracker Pull animation.
        SWFClip.Play(true);

        // Do the animation on the Cracker Card.
        CrackercardAnimator.SetTrigger("Transition");

        // Do a scrolling camera adjustment if it was enabled.
        if (ScrollScript)
            ScrollScript.ScrollCamera();
    }

    public void GenerateJoke()
    {
        // The int overload excludes the max, so the index stays in range. An empty Jokes list
        // makes the indexer throw.
        int randomNumber = Random.Range(0, Jokes.Count);

        JokeText.text = Jokes[randomNumber];
    }

    /// <summary>
    /// From CameraLockStateData prefab, for animations that want to play without worrying about user input
    /// </summary>
    public void LockCamera()
    {
        // Zoom off and camera locked, so input cannot move the view mid-animation. UnlockCamera
        // restores both.
        myCamera.enableZooming = false;
        myCamera.LockCamera = true;
    }

    /// <summary>
    /// From CameraLockStateData prefab, animation is going to end and want to enable input again
    /// </summary>
    public void UnlockCamera()
    {
        myCamera.enableZooming = true;
        myCamera.LockCamera = false;
    }
}
