using UnityEngine;
using Advent.Core;

/// <summary>
/// Used to trigger the closing animation on the Cracker Card.
/// </summary>
public class HomebaseCrackerClose : MonoBehaviour, IAdventEEClickToPlay, InteractiveObject
{
    /// <summary>
    /// The Animator that controls the Cracker.
    /// </summary>
    public Animator CrackerAnimator;

    /// <summary>
    /// Does the closing animation on the Cracker Card.
    /// </summary>
    public void playEE()
    {
        // Uses the same "Transition" trigger as opening. The animator's current state decides
        // which way the card moves.
        CrackerAnimator.SetTrigger("Transition");
    }
}
