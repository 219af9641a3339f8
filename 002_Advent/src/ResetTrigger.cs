using UnityEngine;

public class ResetTrigger : StateMachineBehaviour
{
    /// <summary>
    /// Prevents a queued trigger from firing another transition.
    /// </summary>
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
       //reset the 'Transition' trigger when move to next scene is triggered
        animator.ResetTrigger("Transition");
    }
}
