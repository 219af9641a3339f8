/*
 * One-shot sparkle effect that picks one of three animations and destroys itself after lifetime
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SparkleFX : MonoBehaviour
{
    public float lifetime = 1.5f;
    public Animator animatior;

    // Start is called before the first frame update
    void Start()
    {
        // Integer Range excludes 4, so the trigger is Sparkles1, Sparkles2 or Sparkles3.
        animatior.SetTrigger("Sparkles" + Random.Range(1,4).ToString());
        StartCoroutine(WaitToKill());
    }

    IEnumerator WaitToKill()
    {
        yield return new WaitForSeconds(lifetime);
        Destroy(this.gameObject);
    }
}
