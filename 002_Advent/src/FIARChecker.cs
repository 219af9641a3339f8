using UnityEngine;

/// <summary>
/// A checker on the board; its animator plays the winning glow (trigger "Transition").
/// </summary>
public class FIARChecker : MonoBehaviour
{
    public Animator VictoryAnimator;
}
