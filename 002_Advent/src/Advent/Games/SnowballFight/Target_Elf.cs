using System.Collections;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
public class Target_Elf : Target
{
    // Main Loops
    protected override IEnumerator LogicLoop(float spawnDelay = 0)
    {
        // Show
        location.Reserve();
        // Has no delay or hold: it hides as soon as the Show clip ends. It uses location without a
        // null check, so a location must be assigned.
        yield return StartCoroutine(Show());

        // Hide
        yield return StartCoroutine(Hide());

        // End
        location.Release();
    }
    
    // Logic
    protected override void OnHitByPlayerSnowball(SnowBallPlayer snowballPlayer)
    {
        // Update manager
        SnowballFightManager.Instance.TargetHit(this);
        SnowballFightManager.Instance.IncrementScore(scoreReward);
        // Counts as a hit as well as adding score; the base handler does not count hits.
        SnowballFightManager.Instance.IncrementHits(1);
        
        // Disable collider
        collider.enabled = false;
        
        // Destroy snowball
        Destroy(snowballPlayer.gameObject);
        
        // Stop current routine
        StopAllCoroutines();
        // StopAllCoroutines cancels the loop's Release, so OnHitCoroutine has to release the
        // location itself.
        StartCoroutine(OnHitCoroutine());
    }

    #region Optional

    protected IEnumerator OnHitCoroutine()
    {
        // Random.Range with ints excludes the max, so 0 and 1 each come up half the time.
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
            // Clears the callback after the call so the Invoke below does nothing and it fires
            // only once.
            LogicLoopFinished();
            LogicLoopFinished = null;
        }

        // We release the target location
        location?.Release();

        // Perform inmediate cleanup 
        isHidden = true;
        // Leaves the collider as it is; it was already disabled when the hit was handled.
        spriteRenderer.enabled = false;

        // Invoke finished callback (not to be confused with the other script)
        LogicLoopFinished?.Invoke();
    }

    #endregion
}
}
