/*
 * Power-up target that flies from startTarget to endTarget along a sine wave. It hides itself when
 * the flight ends, unless a hit kills the tween first.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
public abstract class Target_FlyingPowerUp : Target
{
    // References

    [Header("References")]
    [SerializeField] protected Transform startTarget;
    [SerializeField] protected Transform endTarget;

    // Tweakables
    [Header("Tweakables")]
    [SerializeField] protected float duration = 10;
    [SerializeField] protected float amplitude = 1;
    [SerializeField] protected float frequency = 3;
    
    // Properties
    protected Tween showTween;

    protected override IEnumerator LogicLoop(float spawnDelay = 0)
    {
        location?.Reserve();

        // first we wait to start
        yield return new WaitForSeconds(spawnDelay);

        // then we show
        yield return StartCoroutine(Show());

        // finally we end the logic loop
        location?.Release();
    }

    /// <summary>
    /// Unlike the base Show, this coroutine ends as soon as the tween is set up, so the tween times
    /// the flight rather than the caller.
    /// </summary>
    protected override IEnumerator Show()
    {
        location?.Reserve();

        collider.enabled = true;
        spriteRenderer.enabled = true;

        transform.position = startTarget.position;

        animator.Play("Show");
        yield return null;

        showTween = transform.DOMove(endTarget.position, duration, false).SetEase(Ease.Linear);
        // Each update overwrites the position DOMove set, so the tween mainly supplies timing.
        showTween.OnUpdate(() =>
        {
            // Li tween's progress a 0..1
            float tweenDuration = showTween.Duration();
            float elapsed = showTween.Elapsed();
            float progress = tweenDuration > 0 ? elapsed / tweenDuration : 0;
                    
            // Calculem la posició en el camí sinusoidal
            float y = Mathf.Sin(progress * Mathf.PI * frequency) * amplitude;
            Vector3 newPos = Vector3.Lerp(startTarget.position, endTarget.position, progress);
            newPos.y += y;
            newPos.z = 10;
            
            // Apliquem la posició
            transform.position = newPos;
        });

        showTween.OnComplete(() =>
        {
            StartCoroutine(Hide());
        });
    }

}
}
