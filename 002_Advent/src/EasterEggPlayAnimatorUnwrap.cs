using Advent.Core;
using UnityEngine;

/// <summary>
/// Plays the unwrap animation of an object revealed from a gift.
/// </summary>
public class EasterEggPlayAnimatorUnwrap : MonoBehaviour, IAdventEEClickToPlay
{
    public Animator myAnimator;
    public string unwrapTrigger = "Unwrap";

    public void playEE()
    {
        if (myAnimator == null)
        {
            myAnimator = GetComponent<Animator>();
        }
        myAnimator.SetTrigger(unwrapTrigger);
    }
}
