using UnityEngine;

/// <summary>
/// Resumes the walker's paused sequence when the animator enters this state; the object needs a
/// WalkerSnowball.
/// </summary>
public class UnPauseMe : StateMachineBehaviour
{
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<WalkerSnowball>().unPauseMe();
    }
}
