/*
 * Moves a sprite between its scene position and EndPosition with a looping DOTween sequence. After
 * every leg it pauses for a random time and can switch its Animator to another walker state. Awake
 * builds the sequence once, and the sequence's OnStepComplete calls pickNewWalker. pickNewWalker
 * pauses the sequence and starts a DOMoveZ tween whose completion calls resumeWalk. In lockstep
 * mode the sequence only advances on the renderer's sprite-change callback, so movement keeps step
 * with the animation frames. Optional links to WalkerContinuty, WalkerSequencer and DayNightCycle
 * decide which state is shown, which walker of a group runs next, and whether it is visible.
 */
using System;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]

public class Walker : MonoBehaviour
{
	#region Inufammation
	
	[Tooltip("Reference to this walker's SpriteRenderer")]
    public SpriteRenderer myRenderer;
    [Tooltip("Reference to this walker's Animator")]
    public Animator myAnimator;

    /// <summary>
    /// EndPosition is reached with DOLocalMove, so it is in local space, while StartPosition is
    /// captured from the world position.
    /// </summary>
    [Header("Positioning")]
    [Tooltip("Where the walker will end their walk")]
    public Vector3 EndPosition;
    [Tooltip("Where the walker starts from (ie it's position on stage in the editor.) This is captured automatically by the position the walker is in on the stage.")]
    Vector3 StartPosition;

    [Header("Scaling")]
    [Tooltip("If true, the walker will change scale as it reaches its end position. It's starting scale is whatever it is in the editor.")]
    public bool ScaleMode;
    Vector3 StartScale;
    public Vector3 EndScale = new Vector3(1, 1, 1);

    [Tooltip("What Sprite Renderer to look at. Keep null to use the defaul, myRenderer")]
    public SpriteRenderer OverrideLockstepSpriteRenderer;

    [Header("Timing")]
    [Tooltip("In seconds, how long the walker will travel between start and end points")]
    public float Duration = 1f;
    [Tooltip("When reaching the end of the walk, pauses the walker for a random time between these two numbers, in seconds")]
    public Vector2 loopPauseRange = new Vector2(2f, 7f);
    [Tooltip("If true, walker will start the scene somewhere in the middle of their walk between two points. Great for creating illusion of random life.")]
    public bool randomStart;

   /// <summary>
   /// SpecificStart and StartFrame are only read by StartOnSpecificFrame, which WalkerSequencer
   /// calls. StartFrame is passed to Goto, so it is a time in seconds, not a frame index.
   /// </summary>
   public bool SpecificStart = false;
   public float StartFrame = 0;
    [Tooltip("If true, sets the aniamtion and tween to update on the same frame. Requires an animation with more than 1 frame playing")]
	public bool LockstepMode = true;
    [Tooltip("Sets the DoTween framerate. How many times per second will the position update. Overridden by above")]
    public int frameRate = 24;

    [Header("Animation")]
    [Tooltip("When reaching the end of the walk, how many possible other characters/animations can this walker become. Set to 1 if the walker always remains the same.")]
    public int numberOfWalkerStates = 1;
    [Tooltip("Upon completing the walk, does the walker return to StartPosition or does it ''yoyo'' between StartPosition and EndPosition?")]
    public LoopType loopType = LoopType.Yoyo;
    [Tooltip("Sets the DoTween ease. Unless using some fancy movement, this should usually be set to Linear")]
    public Ease EaseType = Ease.Linear;
    [Tooltip("When reaching the end of the sequence, should the walker's FlipX be toggled? If EaseType is Yoyo, this is usually true.")]
    public bool flipOnLoop = true;
    [Tooltip("if FlipOnLoop above is true, but the walker object can't use FlipX for some reason (no sprite renderer?) then use the gameObject's transform instead.")]
    public bool flipTransform = false;
	[Tooltip("Pause the tween on start if true.")]
	public bool StartPaused;

    [Tooltip("DOTween sequence containing all the tweens and callbacks for the walker animation")]
    public Sequence walkSequence;
    [Tooltip("Private variable, set in Awake(). Used for instances where we can't flipX the sprite renderer.")]
    Vector3 myScale;

    [Header("Continuity")]
    [Tooltip("Turns on continuity. Walker Continuty is the concept that several walkers may be seen at the same time, but we do NOT want the random generator to pick the same walker if it's already somewhere else out on stage. For example, there might be several walking children with hats in the foreground, midground and background, and we wish to prevent a child with a red hat from being picked in the foreground if the red hat child is already walking in the background. To use this feature, set up a single GameObject on the stage with the WalkerContinuity script, then link up all walkers you want to use continuity. These walkers must ALL have the same number of walker states to function properly.")]
    public bool Continuity;
    /// <summary>
    /// Holds the state this walker currently has out of the continuity queue; pickNewWalker hands
    /// it back before taking the next one.
    /// </summary>
    [Tooltip("The current walkerstate, to be broadcasted to the walker continuty script")]
    public int ContinuityState;
    [Tooltip("Link to a walker continuity script somewhere in the scene")]
    public WalkerContinuty myContinutyScript;

	[Header("Sequencing")]
	[Tooltip("Turns on Sequencing. Sequencing is the concept that we have several walkers on the stage, but want only ONE walker within that group to be seen at a time. For example, we may wish to have horseback riders appear in the main scene, but they can appear on different foreground/middleground/background layers - but make it so two horseback riders are never seen on stage at the same time. To use this feature, set up a single GameObject on the stage with the WalkerSequencer script, then link up all the walkers you want to use sequencing.")]
	public bool Sequencing;

	[Tooltip("link to sequencer script somewhere in scene")]
	public WalkerSequencer myWalkerSequencer;

	[Tooltip("If True, AlwaysTheSame picks one of the walkerStates on scene load and forces all sequenced walkers to use the same state instead of picking randomly.")]
	public bool AlwaysTheSame;

    [Header("DayNightCycle")]

    [Tooltip("If true, this walker will reference the DayNightCycle script to check the time and do various things because of it.")]
    public bool UsesDayNightCycle;

    [Tooltip("If true, we do a timecheck during PickWalker to see if it's outside of ShowBetweenHours. If so, the walker becomes invisible. ")]
    public bool HideAtNight;

    [Tooltip("If the time is between these hours (in 24 hour time notation) the walker is shown normally.")]
    public Vector2 ShowBetweenHours = new Vector2(8f, 18f);

    [Tooltip("Link to dayNightCycle script")]
    public DayNightCycle DayNightCycleRef;

    /// <summary>
    /// Reads position and scale before any tween runs, picks the first state, then builds the
    /// sequence: callback, move (joined with a scale tween in ScaleMode), callback. Auto-kill is
    /// off so the sequence can loop, pause and restart.
    /// </summary>
    private void Awake()
    {
        myRenderer = GetComponent<SpriteRenderer>();
        myAnimator = GetComponent<Animator>();
        StartPosition = this.gameObject.transform.position;
        StartScale = this.gameObject.transform.localScale;

        if (OverrideLockstepSpriteRenderer == null)
        {
            OverrideLockstepSpriteRenderer = myRenderer;
        }


        myScale = transform.localScale;
        

        // Runs before walkSequence exists, which is why this first pick does not touch the
        // sequence as pickNewWalker does.
        firstRunPickWalker();

		
        // Loops forever. OnStepComplete fires after every leg, and with Yoyo each direction counts
        // as one step, so the pause and state switch happen at both ends.
        TweenParams myParams = new TweenParams().SetAutoKill(false).SetLoops(-1, loopType).OnStepComplete(pickNewWalker);
		if (LockstepMode)
		{
			myParams.SetEase(Ease.Linear);
			// With manual update DOTween never advances this sequence by itself; only the
			// ManualUpdate calls below move it.
			myParams.SetUpdate(UpdateType.Manual, true);
		}
		else
		{
			// StopMotion quantises linear progress into frameRate steps per second, e.g. 24 makes
			// the position change every 1/24 s.
			myParams.SetEase(EaseFactory.StopMotion(frameRate, Ease.Linear));
		}
		
		walkSequence = DOTween.Sequence();
		// The leading callback sets the facing at the start of each leg. The callbacks take no
		// time, so one pass lasts exactly Duration.
		walkSequence.AppendCallback(playMovieClip).Append(transform.DOLocalMove(EndPosition, Duration, snapping: false).SetEase(EaseType));
		if (ScaleMode)
		{
			walkSequence.Join(transform.DOScale(EndScale, Duration).SetEase(EaseType));
		}
		walkSequence.AppendCallback(playMovieClip);
		
		// SetAs applies the loops, ease, update type and step callback to the whole sequence.
		walkSequence.SetAs(myParams);
		if (randomStart)
		{
			// About one random start in four begins paused for a pause-length delay; the rest jump
			// to a random point along the first leg.
			if (UnityEngine.Random.Range(0f, 1f) >= 0.75f)
            {
                walkSequence.Pause();
                transform.DOMoveZ(1, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk);
            }
            else
            {
                // jumpToRandomFrame returns a time below Duration, so the jump lands inside the
                // first leg.
                walkSequence.Goto(jumpToRandomFrame(frameRate, Duration), true);
                walkSequence.Play();
                // A zero-time manual step applies the jumped-to pose straight away, before the
                // first sprite change in lockstep mode.
                walkSequence.ManualUpdate(0, 0);
            }

        }
        // Sequenced walkers start paused even after a random start, and wait for WalkerSequencer
        // to call PlayWalker.
        if (StartPaused || Sequencing)
        {
            walkSequence.Pause();
        }
			
			float frameSetting = 1f / frameRate;
		if (LockstepMode)
		{
			// Each sprite change moves the sequence forward one 1/frameRate step. At 24 that is
			// about 0.0417 s per new sprite, so a 1 s walk needs 24 sprite changes, whatever the
			// real time.
			OverrideLockstepSpriteRenderer.RegisterSpriteChangeCallback((x) => { TweenExtensions.ManualUpdate(walkSequence, frameSetting, 1f / 12f); });
		}

    }
	#endregion
    #region RandomStuff
    /// <summary>
    /// Picks a random pause length within loopPauseRange, rounded to the walker's frame rate
    /// </summary>
    float RandomOnFrameRate(float High, float Low, float FrameRate)
    {
        float value = UnityEngine.Random.Range(loopPauseRange.x, loopPauseRange.y);
        // With frameRate 24, a draw of 3.01 s becomes ceil(72.24)/24 = 73/24 ≈ 3.0417 s.
        value = RoundToFraction(value, frameRate);
        return value;


    }
    /// <summary>
    /// Runs at both ends of each leg. With Yoyo looping, an odd CompletedLoops count means the
    /// walker is heading back, so it is mirrored, and even counts restore the original facing.
    /// Other loop types never flip.
    /// </summary>
    public virtual void playMovieClip()
    {
        if (flipOnLoop == true)
        {
            if (loopType == LoopType.Yoyo)
            {
                if (walkSequence.CompletedLoops() % 2 != 0)
                {
                    if (flipTransform == false)
                    {
                        myRenderer.flipX = true;
                    }
                    else
                    {
                        // The mirror is built from myScale, captured in Awake, not from the
                        // current scale.
                        transform.localScale = new Vector3(-myScale.x, myScale.y, myScale.z);
                    }
                }
                else
                {
                    if (flipTransform == false)
                    {
                        myRenderer.flipX = false;
                    }
                    else
                    {
                        transform.localScale = myScale;
                    }
                }
            }
        }

    }
    #endregion
    #region WalkerSwitching
    /// <summary>
    /// Called by the sequence after every leg. It picks the next animator state, pauses the
    /// sequence and starts the Z-tween timer that calls resumeWalk. A one-state walker only pauses.
    /// </summary>
    void pickNewWalker()
    {
        //loop pausing here

        if (numberOfWalkerStates > 1)
        {
            // With AlwaysTheSame set, CurrentWalker is left as is and only the trigger fires, so
            // the state WalkerSequencer forced stays in use.
            if (AlwaysTheSame == false)
            {
                if (Continuity == false)
                {
                    myAnimator.SetInteger("CurrentWalker", UnityEngine.Random.Range(0, numberOfWalkerStates));
                }
                else
                {
                    // Hands the current state back to the shared queue and takes the one at the
                    // front, so states are reused in rotation rather than at random.
                    int newCurrentState = myContinutyScript.pickNewFromQueue(ContinuityState);
                    ContinuityState = newCurrentState;
                    myAnimator.SetInteger("CurrentWalker", ContinuityState);
                }
            }
            myAnimator.SetTrigger("SwitchWalker");
        }
        walkSequence.Pause();
        // The Z tween works as the delay: its duration is the random pause, and the walk resumes
        // when it completes.
        transform.DOMoveZ(1, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk);

        if (HideAtNight == true)
        {
            // Visibility is checked again after each leg from the time of day; DayNightCycleRef
            // has to be linked whenever HideAtNight is on.
            gameObject.SetActive(DayNightCycleRef.CheckTime(ShowBetweenHours));
        }
    }
    /// <summary>
    /// Continuity walkers are skipped here because WalkerContinuty gives them their first state
    /// from its queue.
    /// </summary>
    void firstRunPickWalker()
    {
        if (numberOfWalkerStates > 1)
        {
            if (Continuity == false)
            {
                //this needs to happen ONCE, to actually initialize the animator
                myAnimator.SetInteger("CurrentWalker", UnityEngine.Random.Range(0, numberOfWalkerStates));
                //everything is Herky after this.
                myAnimator.SetTrigger("SwitchWalker");
            }
        }
        if (HideAtNight == true)
        {
            gameObject.SetActive(DayNightCycleRef.CheckTime(ShowBetweenHours));
        }
    }
    /// <summary>
    /// Called once by WalkerContinuty at start with a queued state. It records the state, switches
    /// the animator and starts a pause timer, but does not pause the sequence itself.
    /// </summary>
    public void pickNewWalkerFromQueue(int aState)
    {
        ContinuityState = aState;
        if (numberOfWalkerStates > 1)
        {
            myAnimator.SetInteger("CurrentWalker", aState);
            myAnimator.SetTrigger("SwitchWalker");
        }
        transform.DOMoveZ(1, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk);

    }

    /// <summary>
    /// Called at the end of every pause. Sequenced walkers stay paused and ask the sequencer to
    /// send out the next walker after its own delay, so only one of the group walks at a time.
    /// </summary>
    void resumeWalk()
    {
        if (Sequencing == true)
        {
            walkSequence.Pause();
            myWalkerSequencer.DelayedStart();

        }
        else
        {
            // After ReverseWalker has run the sequence back to its very start, this plays forward
            // instead of resuming in the backwards direction.
            if (walkSequence.Elapsed() == 0 && walkSequence.IsBackwards() == true)
            {
                walkSequence.PlayForward();
                return; //don't want to random start this one. abandon ship.

            }
            else
            {
                walkSequence.Play();
            }

        }
    }
    #endregion
    #region FrameJumping
    /// <summary>
    /// Returns a random start time on a grid of 2/fps seconds below maxRange. With fps 24 and
    /// maxRange 1, fps becomes 12 and range 12, so the result is one of 0, 1/12 … 11/12 s. Integer
    /// division turns 25 into 12.
    /// </summary>
    float jumpToRandomFrame(int fps, float maxRange)
    {
		fps /= 2;
        int range = Mathf.CeilToInt(fps * maxRange);
        return (UnityEngine.Random.Range(0, range) * (1f / fps));
    }
    /// <summary>
    /// Goto takes a time in seconds. Play and a zero-time manual step follow, so the new pose shows
    /// at once even in lockstep mode.
    /// </summary>
    public void jumpToSpecificFrame(float newFrame)
    {
        walkSequence.Goto(newFrame, true);
        walkSequence.Play();
        walkSequence.ManualUpdate(0, 0);
    }

	public void StartOnSpecificFrame()
	{
		if (SpecificStart)
		{
			jumpToSpecificFrame(StartFrame);
		}
	}
    #endregion
    /// <summary>
    /// Auto-kill is off, so the sequence is killed here, without completing, when the walker is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
	{
		walkSequence.Kill(false);
        
    }
    #region SemiPublicMethods

	/// <summary>
	/// Called from various external sources when an interaction or event occurs that should pause the walker.
	/// </summary>
	/// <param name="Duration"></param>
	public void PauseWalker(float Duration)
	{
		// Uses the same Z-tween delay as the end-of-leg pause. resumeWalk runs afterwards, so a
		// sequenced walker hands over to its sequencer.
		walkSequence.Pause();
		transform.DOMoveZ(1, Duration).OnComplete(resumeWalk);
	}
	#endregion
	public void PlayWalker()
	{
		walkSequence.Play();

	}
    public void DelayedPlayWalker()
    {
        // Starts walking after about one twelfth of a second.
        transform.DOMoveZ(1, 0.08333f).OnComplete(PlayWalker);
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
        // Rounds up, so the result is never below aNumber.
        return Mathf.Ceil(aNumber * denominator) / denominator;
    }
	#endregion

	public void FastForwardToPos(float frame, bool andPlay)
	{
		// Goto may start playback, but the Pause that follows leaves the sequence stopped at that
		// position either way.
		walkSequence.Goto(frame, andPlay);
		walkSequence.Pause();
	}

	public bool IsPlaying()
	{
		return walkSequence.IsPlaying();
	}
	/// <summary>
	/// Toggles direction: a forward sequence plays backwards, and a backwards one plays forward
	/// again.
	/// </summary>
	public void ReverseWalker()
	{
		if (walkSequence.isBackwards == false)
		{
		walkSequence.PlayBackwards();
		}
		else
		{
			walkSequence.PlayForward();
		}

	}
	
}
