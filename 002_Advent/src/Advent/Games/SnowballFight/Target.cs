/*
 * Base for hittable targets that pop up at a location. DoLogicLoop stores a finished callback and
 * runs the subclass's LogicLoop coroutine, while Show and Hide play animator states and reserve or
 * release the location, and Hide ends by running the callback once. A player snowball entering the
 * trigger scores the target, and the manager's end-game event hides any visible target. CanSpawn
 * lets a spawner pick only hidden targets whose location is free.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
public abstract class Target : MonoBehaviour
{
    // References
    [Header("Target References")]
    [SerializeField] protected TargetLocation location;
    [SerializeField] protected Animator animator;
    [SerializeField] protected SpriteRenderer spriteRenderer;
    [SerializeField] protected Collider collider;
    
    // Tweakables
    [Header("Target Tweakables")]
    [SerializeField] protected int scoreReward = 100;
    
    // Properties
    [Header("Target Properties")]
    [SerializeField] public bool isHidden = true;
    /// <summary>
    /// DoLogicLoop sets this and each later call overwrites it, so only the latest callback is
    /// kept.
    /// </summary>
    protected Action LogicLoopFinished;

    /// <summary>
    /// Runs the finished callback once: it is cleared first, so a later interrupt cannot run it
    /// again.
    /// </summary>
    protected void FinishLogicLoop()
    {
        Action finished = LogicLoopFinished;
        LogicLoopFinished = null;
        finished?.Invoke();
    }

    public TargetLocation Location => location;

    #region Main loops

    protected virtual void Awake()
    {
        SnowballFightManager.OnEndGame += SnowballFightManager_OnEndGame;

        // Targets start invisible and untouchable until Show enables them.
        spriteRenderer.enabled = false;
        collider.enabled = false;

        if (location == null)
        {
            UnityEngine.Debug.LogError("[Target] Location has not been assigned to " + gameObject.name +
                           " and will cause overlaps or failure to spawn!");
        }
    }

    protected virtual void OnDestroy()
    {
        SnowballFightManager.OnEndGame -= SnowballFightManager_OnEndGame;
    }

    protected virtual void SnowballFightManager_OnEndGame(int finalScore, int highscore, int hitsCount, int mostHitsCount)
    {
        // The location is released even for hidden targets, so a reservation made before showing
        // is freed too.
        location?.Release();

        if (isHidden)
        {
            return;
        }
        
        StopAllCoroutines();
        StartCoroutine(Hide());
    }

    protected virtual IEnumerator LogicLoop(float spawnDelay = 0)
    {
        // Override
        yield break;
    }

    protected virtual IEnumerator Show()
    {
        location?.Reserve();
        
        collider.enabled = true;
        spriteRenderer.enabled = true;

        animator.Play("Show");
        // Waiting one frame lets the animator enter the new state before its length is read.
        yield return null;
        
        float animationLength = animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(animationLength);
        
        isHidden = false;
    }

    protected virtual IEnumerator Hide()
    {
        animator.Play("Hide");
        yield return null;
        
        float animationLength = animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(animationLength);
        
        isHidden = true;

        spriteRenderer.enabled = false;
        collider.enabled = false;
        
        // The callback runs before the location is released.
        FinishLogicLoop();

        location?.Release();
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.TryGetComponent(out SnowBallPlayer snowBallPlayer))
        {
            OnHitByPlayerSnowball(snowBallPlayer);
        }
    }

    protected virtual void OnHitByPlayerSnowball(SnowBallPlayer snowBallPlayer)
    {
        SnowballFightManager.Instance.IncrementScore(scoreReward);
        SnowballFightManager.Instance.TargetHit(this);
        Destroy(snowBallPlayer.gameObject);
    }

    #endregion
    
    #region Public API

    public void DoLogicLoop(Action finishedCallback = null, float spawnDelay = 0)
    {
        LogicLoopFinished = finishedCallback;
        StartCoroutine(LogicLoop(spawnDelay));
    }

    public bool CanSpawn()
    {
        if (location)
        {
            // A target whose location is occupied cannot spawn, even when it is hidden.
            return isHidden && !location.inUse;
        }

        return isHidden;
    }

    public void InterruptLogicLoop()
    {
        // Stopping the running loop first keeps it from showing the target again. The finished
        // callback still runs when Hide completes.
        StopAllCoroutines();
        StartCoroutine(Hide());
    }

    #endregion
}
}
