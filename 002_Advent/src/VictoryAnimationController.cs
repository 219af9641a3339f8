/*
 * Plays the victory sequence when the EventManager dispatches "VictoryAnimationTriggered". A
 * coroutine shows the canvas group, optionally waits and fades it in, then starts every active
 * games_particleSequencer in the scene. The listener is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using Advent.Core; 
using System.Collections;
using DG.Tweening;

public class VictoryAnimationController : MonoBehaviour
    
{
    public games_particleSequencer[] victoryParticles;

    public CanvasGroup cg;

    public float waitTime = -1;
    public float fadeDuration = -1;
    public float afterFadeCompleteWaitTime = 1;

    private void Start(){
        EventManager.instance.AddEventListener("VictoryAnimationTriggered", ActivateVictoryAnimation);
    }

    void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("VictoryAnimationTriggered", ActivateVictoryAnimation);
    }

    public void ActivateVictoryAnimation(object e){
        StartCoroutine(DisplayVictoryScreen(cg, waitTime, fadeDuration, afterFadeCompleteWaitTime));
    }

    public IEnumerator DisplayVictoryScreen(CanvasGroup cg, float waitTime = -1, float fadeDuration = -1, float afterFadeCompleteWaitTime = 1)
    {
        if(cg != null){
            cg.gameObject.SetActive(true);
            // Starts fully transparent, then fades in over fadeDuration.
            cg.alpha = 0;

            if(waitTime > 0){
                yield return new WaitForSeconds(waitTime);
            }

            if(fadeDuration > 0){
                yield return cg.DOFade(1, fadeDuration).WaitForCompletion();
            }
            // This forces full opacity whether or not a fade ran, so a zero or negative
            // fadeDuration shows the group at once.
            cg.alpha = 1;
        }
        else 
        {
           //just a delay
           yield return new WaitForSeconds(Mathf.Max(waitTime,0) + Mathf.Max(fadeDuration,0));
        }

        if (afterFadeCompleteWaitTime < 0)
        {
            yield return new WaitForSeconds(afterFadeCompleteWaitTime);
        }

        //activate victory particles
        games_particleSequencer[] victoryParticles = GameObject.FindObjectsOfType<games_particleSequencer>();
        // The sequencers are looked up only when the coroutine reaches this point, so ones created
        // after Start are included. FindObjectsOfType returns only active objects.
        foreach (var item in victoryParticles)
        {
            item.PlayParticles();
        }

    }
}
