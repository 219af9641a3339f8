/*
 * Moves a sprite along a looping DOTween path from startPos to a pause point and on to endPos,
 * switching animator walker states between loops. The sequence is set to manual update and only
 * advances when the SpriteRenderer reports a sprite change, so movement keeps step with the
 * animation frames. At the pause point pauseMe fires the Transition trigger and pauses; the
 * UnPauseMe state behaviour then calls unPauseMe to continue. After each loop pickNewWalker or
 * pickNewWalkerFromQueue chooses the next state and waits a random time before resumeWalk.
 */
using UnityEngine;
using DG.Tweening;

public class WalkerSnowball : MonoBehaviour
{
    private Vector3 pausePos;
    public float startDuration = 1;
    public float endDuration = 1;
    public Vector3 startPos;
    public Vector3 endPos;
    public Vector2 loopPauseRange = new Vector2(2,7);

    public int numberOfWalkerStates = 4;
    public LoopType loopType;
    public Ease EaseType = Ease.Linear;
    Sequence walkSequence;
    SpriteRenderer myRenderer;
    Animator myAnimator;

    public bool flipOnLoop=true;

    public bool usesContinuty;
    public int myContinuityState;
    public WalkerContinuty myContinutyScript;

    void Awake()
    {
        myRenderer = GetComponent<SpriteRenderer>();
        myAnimator = GetComponent<Animator>();
        // The lambda reads walkSequence only when a sprite changes, so assigning the sequence
        // later in Awake is enough.
        myRenderer.RegisterSpriteChangeCallback((x) => { walkSequence.ManualUpdate(12, 0.083333333f); });
        if (myAnimator==null)
        {
            Debug.Log("Walker needs an Animator component to work properly. " + gameObject.name);
        }
        pausePos = transform.localPosition;

        // Random.Range with ints excludes the upper bound, so the starting state here falls in 1
        // to numberOfWalkerStates-1.
        if (!usesContinuty && numberOfWalkerStates > 1)
        {
            //pick a random starting state
            myAnimator.SetInteger("CurrentWalker", UnityEngine.Random.Range(1, numberOfWalkerStates));
            myAnimator.SetTrigger("SwitchWalker");
        }

        // Loops forever and is not auto-killed, so it can be paused and replayed; pickNewWalker
        // runs after every loop, and OnDestroy kills it.
        var tweenSettings = new TweenParams().SetAutoKill(false).SetLoops(-1,loopType).OnStepComplete(pickNewWalker);
        tweenSettings.SetUpdate(UpdateType.Manual, true);
        walkSequence = DOTween.Sequence();
        walkSequence.AppendCallback(playMovieClip).Append(transform.DOLocalMove(pausePos, startDuration).From(startPos, true).SetEase(EaseType)).AppendCallback(pauseMe).AppendInterval(0.2f).Append(transform.DOLocalMove(endPos, endDuration).SetEase(EaseType)).AppendCallback(playMovieClip);
        walkSequence.SetAs(tweenSettings);
    }

    private void pauseMe()
    {
        myAnimator.SetTrigger("Transition");
        walkSequence.Pause();
    }

    public void unPauseMe()
    {
        transform.localPosition =  pausePos;
        walkSequence.Play();
    }

    private void playMovieClip()
    {
        if(flipOnLoop && loopType == LoopType.Yoyo)
        {
            // Yoyo legs alternate direction, so even completed loop counts draw the sprite
            // unflipped and odd counts draw it flipped.
            if (walkSequence.CompletedLoops() % 2 == 0)
            {
                myRenderer.flipX=false;
            }
            else
            {
                myRenderer.flipX=true;

            }
        }
    }


    private void pickNewWalker()
    {
        if (numberOfWalkerStates > 1)
        {
            if (!usesContinuty)
            {
                // Here the upper bound is numberOfWalkerStates+1, giving states 1 to
                // numberOfWalkerStates.
                myAnimator.SetInteger("CurrentWalker", UnityEngine.Random.Range(1, numberOfWalkerStates+1));
            }
            else
            {
                int myState = myContinutyScript.pickNewFromQueue(myContinuityState);
                myContinuityState = myState;
                myAnimator.SetInteger("CurrentWalker", myContinuityState);
            }
            myAnimator.SetTrigger("SwitchWalker");
        }
        walkSequence.Pause();
        // The walk stays paused while world Z tweens to 1 over a random duration within
        // loopPauseRange; completing that tween resumes the sequence.
        transform.DOMoveZ(1, UnityEngine.Random.Range(loopPauseRange.x, loopPauseRange.y)).OnComplete(resumeWalk);
    }

    public void pickNewWalkerFromQueue(int aState)
    {
        myContinuityState = aState;
        if (numberOfWalkerStates > 1)
        {
            myAnimator.SetInteger("CurrentWalker", aState);
            myAnimator.SetTrigger("SwitchWalker");
        }
        walkSequence.Pause();
        transform.DOMoveZ(1, UnityEngine.Random.Range(loopPauseRange.x, loopPauseRange.y)).OnComplete(resumeWalk);
    }

    private void resumeWalk()
    {
        walkSequence.Play();
    }

    private float jumpToRandomFrame(int fps, float maxRange)
    {
        // Integer halving. Example: fps 24, startDuration 1 and maxRange 2 give 12 frames per
        // second, a frame from 14 to 23, and for frame 18 a time of 1.5.
        fps = fps / 2;
        float count = fps * startDuration;
        int maxRangeCount = Mathf.CeilToInt(fps * maxRange);
        float randomRangeFrame = UnityEngine.Random.Range(Mathf.CeilToInt(count) + 2, maxRangeCount);
        float newTime = randomRangeFrame * (1 / (float)fps);

        return newTime;
    }

    private void OnDestroy()
    {
        walkSequence.Kill();
    }
}
