/*
 * Walks a sprite through a list of points with one looping DOTween sequence. After each full pass
 * it pauses for a random time and can switch its Animator state. Each Positions entry gives a
 * local target in x, y and z, plus the seconds to reach it in w, and the legs play one after
 * another. OnStepComplete drives pickNewWalker, and a DOMoveZ timer brings the walk back through
 * resumeWalk. Lockstep mode advances the sequence only when the sprite changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;

public class WalkerCurve : MonoBehaviour
{
    Vector3 startPos;

    [Tooltip("Array of positions the walker must go to. The fourth coordinate, W, represents time.")]
    public List<Vector4> Positions;
    public bool LockstepMode;

    public Vector2 loopPauseRange = new Vector2(2f, 7f);

    public bool randomStart;

    [Tooltip("What Sprite Renderer to look at. Keep null to use the defaul, myRenderer")]
    public SpriteRenderer OverrideLockstepSpriteRenderer;

    public LoopType loopType;

    public int frameRate = 24;
    public int numberOfWalkerStates = 4;

    Sequence walkSequence;

    

    SpriteRenderer myRenderer;
    Animator myAnimator;

    public bool flipOnLoop = true;
    public bool usesContinuty;
    /// <summary>
    /// The state currently held from the WalkerContinuty queue; it is handed back each time a new
    /// one is taken.
    /// </summary>
    public int myContinuityState;
    public WalkerContinuty myContinutyScript;


    private void Awake()
    {
        //generic initialization
        myRenderer = GetComponent<SpriteRenderer>();
        myAnimator = GetComponent<Animator>();

        startPos = this.gameObject.transform.position;

        firstRunPickWalker();

        //create param
        TweenParams myParams = new TweenParams().SetAutoKill(false).SetLoops(-1, loopType).SetUpdate(UpdateType.Fixed, true).OnStepComplete(pickNewWalker);
        if (LockstepMode)
        {
            myParams.SetEase(Ease.Linear);
            myParams.SetUpdate(UpdateType.Manual, true);
        }
        else
        {
            myParams.SetEase(EaseFactory.StopMotion(frameRate, Ease.Linear));
        }

        walkSequence = DOTween.Sequence();

        walkSequence.AppendCallback(playMovieClip);
        // Legs are appended in list order, so a pass lasts the sum of the w values, e.g. w of 2
        // and 3 gives 5 s. An empty list leaves only the two callbacks.
        foreach (Vector4 aPosition in Positions)
        {
            Vector3 target = new Vector3(aPosition.x, aPosition.y, aPosition.z);
            walkSequence.Append(transform.DOLocalMove(target, aPosition.w).SetEase(Ease.Linear));
        }
        walkSequence.AppendCallback(playMovieClip);
        walkSequence.SetAs(myParams);
        if (randomStart)
        {
            // About 60% of random starts begin with a pause; the rest jump to a random time in the
            // sequence.
            if (UnityEngine.Random.Range(0f, 1f) >= 0.4f)
            {
                walkSequence.Pause();
                transform.DOMoveZ(1, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk);
            }
            else
            {
                walkSequence.Goto(jumpToRandomFrame(frameRate, walkSequence.Duration()), true);
            }

        }

        float frameSetting = 1f / frameRate;
        if (LockstepMode)
        {
           // Falls back to this object's own renderer when no override is set.
           SpriteRenderer lockstepRenderer = OverrideLockstepSpriteRenderer != null ? OverrideLockstepSpriteRenderer : myRenderer;
           // Each sprite change moves the sequence forward one 1/frameRate step.
           lockstepRenderer.RegisterSpriteChangeCallback((x) => { TweenExtensions.ManualUpdate(walkSequence, frameSetting, 1f / 12f); });
        }

    }

    /// <summary>
    /// Picks a random pause length within loopPauseRange, rounded to the walker's frame rate
    /// </summary>
    float RandomOnFrameRate (float High, float Low, float FrameRate)
    {
        float value = UnityEngine.Random.Range(loopPauseRange.x, loopPauseRange.y);
        value = RoundToFraction(value, frameRate);
        return value;
        
        
    }
   
    void playMovieClip()
    {
        if (flipOnLoop == true)
        {
            if (loopType == LoopType.Yoyo)
            {
                // With Yoyo, an odd count of completed loops means the return pass, so the sprite
                // is mirrored; only flipX is used here.
                if (walkSequence.CompletedLoops() % 2 != 0)
                {
                    myRenderer.flipX = true;
                }
                else
                {
                    myRenderer.flipX = false;
                }
            }
        }

    }

     /// <summary>
     /// Runs after every pass. It picks a random or queued state, pauses the sequence and starts
     /// the Z-tween timer that calls resumeWalk.
     /// </summary>
     void pickNewWalker()
    {
        //loop pausing here

        if (numberOfWalkerStates > 1)
        {
            if (usesContinuty == false)
            {
                myAnimator.SetInteger("CurrentWalker", UnityEngine.Random.Range(0, numberOfWalkerStates));
            }
            else
            {
                // Returns the current state to the shared queue and takes the one at the front.
                int newCurrentState = myContinutyScript.pickNewFromQueue(myContinuityState);
                myContinuityState = newCurrentState;
                myAnimator.SetInteger("CurrentWalker", myContinuityState);

            }
            myAnimator.SetTrigger("SwitchWalker");
        }
        
        walkSequence.Pause();
        transform.DOMoveZ(1, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk);

    } 

    void firstRunPickWalker()
    {
        if (numberOfWalkerStates > 1)
        { 
            if(usesContinuty == false)
            { 
            //this needs to happen ONCE, to actually initialize the animator
            myAnimator.SetInteger("CurrentWalker", UnityEngine.Random.Range(0, numberOfWalkerStates));
            //everything is Herky after this.

            myAnimator.SetTrigger("SwitchWalker");
            }
        }
    }
    /// <summary>
    /// Called once by WalkerContinuty at start; assigns the queued state and starts the first pause
    /// without pausing the sequence.
    /// </summary>
    public void pickNewWalkerFromQueue(int aState)
    {
        myContinuityState = aState;
        if (numberOfWalkerStates > 1)
        {
            myAnimator.SetInteger("CurrentWalker", aState);
            myAnimator.SetTrigger("SwitchWalker");
        }
        transform.DOMoveZ(1, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk);
    }
     void resumeWalk()
    {
        walkSequence.Play();
    }
    #region FrameJumping
    /// <summary>
    /// Start time on a grid of 2/fps seconds: at 24 fps and a 5 s range, fps becomes 12 and range
    /// 60, giving k/12 s for k from 0 to 59.
    /// </summary>
    float jumpToRandomFrame(int fps, float maxRange)
    {
        fps /= 2;
        int range = Mathf.CeilToInt(fps * maxRange);

        return (UnityEngine.Random.Range(0, range) * (1f / fps));


        
    }
    #endregion
    private void OnDestroy()
    {
        // Auto-kill is off, so the sequence is killed here when the object is destroyed.
        walkSequence.Kill(false);
    }
    #region Subfunctions
    /// <summary>
    /// Makes a number into the same fraction as the video framerate - for instance 2.067 becomes 2.0833. Good for forcing random start to be same as animation framerate
    /// </summary>
    /// <param name="aNumber"></param>
    /// <param name="denominator"></param>
    /// <returns></returns>
    public float RoundToFraction(float aNumber, int denominator)
    {
        return Mathf.Ceil(aNumber * denominator) / denominator;
    }
   
    #endregion
}
