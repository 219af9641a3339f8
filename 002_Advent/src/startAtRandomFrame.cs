/*
 * Jumps the Animator's current state to a random point whenever the object is enabled or starts,
 * and can freeze it there by setting speed to zero.
 */
using UnityEngine;

public class startAtRandomFrame : MonoBehaviour
{
    [Tooltip("Which animator layer to apply the random frame to - typically 0.")]
    public int animationLayer;
    [Tooltip("True if you want the animation to stop after the random frame has been set, until a new animation sequence or this script is called again. Good for Halloween Decorations.")]
    public bool PausePlayback;
    void Start()
    {
        setRandomFrame();
    }
    private void OnEnable()
    {
        setRandomFrame();
    }

    void setRandomFrame()
    {
        Animator anim = GetComponent<Animator>();
        AnimatorStateInfo animState = anim.GetCurrentAnimatorStateInfo(animationLayer);
        // A normalized time from 0 to 1 spans one cycle of the state; layer -1 plays the first
        // state with that hash.
        anim.Play(animState.fullPathHash, -1, Random.Range(0f, 1f));
        if (PausePlayback == true)
        {
            anim.speed = 0;
        }

    }

}
