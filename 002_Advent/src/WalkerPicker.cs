/*
 * On entering a state, reads the CurrentWalker integer and plays the state named at that index of
 * m_StateNames on the same layer.
 */
using UnityEngine;

public class WalkerPicker : StateMachineBehaviour
{

    [SerializeField]
    string[] m_StateNames = new string[0];


    //Script that randomizes animations at certain frames
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
       
        int thisInt = animator.GetInteger("CurrentWalker");

        string stateName = m_StateNames[thisInt];
        animator.Play(stateName, layerIndex);
    }

}
