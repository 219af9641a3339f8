/*
 * A special piece whose creation moves it to a fixed spot, plays the create animation and then
 * removes the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SantaGamePiece : GamePiece
{
    [SerializeField] private float FadeInAnimationTime = 1.0f;
    [SerializeField] private Vector3 spawnLocation = new Vector3(0,1,0);

    public override void StartCreatedAnimation()
    {
        base.StartCreatedAnimation();
        transform.position = spawnLocation;
        // Sorting order 50 sets its draw order while the creation animation plays.
        GetComponent<SpriteRenderer>().sortingOrder = 50;

        //Disable physics on this Santa piece so the animation isnt disrupted
        DisablePhysics();

        // Physics is already off so nothing collides during the animation; the object is destroyed
        // FadeInAnimationTime seconds later.
        StartCoroutine(PlaySantaAnimation());
    }

    private IEnumerator PlaySantaAnimation()
    {
        yield return new WaitForSeconds(FadeInAnimationTime);

        Destroy(gameObject);
    }

}
