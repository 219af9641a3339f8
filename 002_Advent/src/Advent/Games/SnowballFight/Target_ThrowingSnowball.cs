using System.Collections;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
/// <summary>
/// Target that, after showing, either throws a snowball at the player or waits and hides.
/// </summary>
public class Target_ThrowingSnowball : Target
{
    // References
    [Header("References")]
    [SerializeField] private SnowballEnemy snowballEnemyPrefab;
    /// <summary>
    /// The throw is skipped when the prefab, this spawn point or Player.Instance is missing.
    /// </summary>
    [SerializeField] private Transform snowballEnemySpawnPoint;
    
    // Tweakables
    [Header("Tweakables")]
    [SerializeField, Range(0, 1)] protected float chanceToThrow = 0.33f;

    /// <summary>
    /// Each Vector2 is a (min, max) range in seconds, drawn with Random.Range. For example, (3, 6)
    /// holds the target shown for 3 to 6 seconds.
    /// </summary>
    [Header("Tweakables Anim")]
    [Tooltip("Duration for which the target will freze after showing it. ")]
    [SerializeField] private Vector2 showDuration = new Vector2(3, 6);
    [Tooltip("Time to wait before throwing a snowball after showing the target. ")]
    [SerializeField] private Vector2 cooldownThrowAfterHide = new Vector2(1, 3);
    
    // Properties
    public float ChanceToThrow
    {
        get => chanceToThrow;
        // Values outside 0..1 are clamped, for example 1.5 becomes 1.
        set => chanceToThrow = Mathf.Clamp01(value);
    }
    
    // Custom logic called
    public void AssignAnimatorController(RuntimeAnimatorController animatorController)
    {
        // Lets the spawner swap how the target looks at run time. State names such as Show, Hide,
        // Throw, Hit1 and Hit2 must exist in the new controller.
        animator.runtimeAnimatorController = animatorController;
    }

    // Main Loops
    protected override IEnumerator LogicLoop(float showDelay = 0)
    {
        // we prevent multiple presets showing up at the same time
        location?.Reserve();

        // first we wait to start
        yield return new WaitForSeconds(showDelay);

        // then we show
        yield return StartCoroutine(Show());
        
        // Final is target will throw or not
        if (Random.Range(0f, 1f) < chanceToThrow && !SnowballFightManager.Instance.IsThrowingFrozen)
        {
            // Wait throw delay
            float throwDelay = Random.Range(cooldownThrowAfterHide.x, cooldownThrowAfterHide.y);
            // Frozen is checked only before this wait; ThrowSnowball checks again after it.
            yield return new WaitForSeconds(throwDelay);
            
            // Throw and hide
            yield return StartCoroutine(ThrowSnowball());
        }
        else
        {
            // Wait show duration
            float showTime = Random.Range(showDuration.x, showDuration.y);
            // The hold time is random in a range: with (3, 6), a draw of 4.2 holds for 4.2
            // seconds.
            yield return new WaitForSeconds(showTime);
            
            // Hide
            yield return StartCoroutine(Hide());
        }

        // finally we end the logic loop
        location?.Release();
    }

    // Logic
    protected override void OnHitByPlayerSnowball(SnowBallPlayer snowballPlayer)
    {
        // Update manager
        SnowballFightManager.Instance.TargetHit(this);
        SnowballFightManager.Instance.IncrementScore(scoreReward);
        // Counts as a hit; the hit also cancels any pending throw.
        SnowballFightManager.Instance.IncrementHits(1);
        
        // Disable collider
        collider.enabled = false;
        
        // Destroy snowball
        Destroy(snowballPlayer.gameObject);
        
        // Stop current routine
        StopAllCoroutines();
        // Stopping all routines drops the loop's Release, so OnHitCoroutine frees the location.
        StartCoroutine(OnHitCoroutine());
    }

    protected IEnumerator OnHitCoroutine()
    {
        if (Random.Range(0, 2) == 0)
        {
            animator.Play("Hit1");
        }
        else
        {
            animator.Play("Hit2");
        }

        yield return null;

        // Wait animation duration
        float animationLength = animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(animationLength);

        // Invoke Finish Callback
        if (LogicLoopFinished != null)
        {
            // Cleared after the call so the later Invoke cannot run it twice.
            LogicLoopFinished();
            LogicLoopFinished = null;
        }

        // We release the target location
        location?.Release();

        // Perform inmediate cleanup 
        isHidden = true;
        spriteRenderer.enabled = false;
        // Hides by hand with no Hide clip.
        collider.enabled = false;

        // Invoke finished callback (not to be confused with the other script)
        LogicLoopFinished?.Invoke();
    }

    /// <summary>
    /// A frozen or hidden target throws nothing; a frozen target still shown hides as usual, and
    /// then the loop releases the location.
    /// </summary>
    protected IEnumerator ThrowSnowball()
    {
        // Guard if current caught is throwing frozen
        if (SnowballFightManager.Instance.IsThrowingFrozen || isHidden)
        {
            if (!isHidden)
            {
                yield return StartCoroutine(Hide());
            }
            yield break;
        }
        
        // Play animations
        animator.Play("Throw");

        // Snowball attack
        if (snowballEnemyPrefab != null && snowballEnemySpawnPoint != null && Player.Instance != null)
        {
            // The thrown snowball is not kept by this target.
            Instantiate(snowballEnemyPrefab, snowballEnemySpawnPoint.position, Quaternion.identity);
        }
        // Waits for the length of whatever state is current in this frame, which can still be the
        // state before Throw.
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

        // Hiding
        isHidden = true;
        spriteRenderer.enabled = false;
        collider.enabled = false;

        // Invoke finished callback
        FinishLogicLoop();
    }
}
}
