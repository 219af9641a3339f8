using UnityEngine;
 
/// <summary>
/// On entering this state, plays one of the listed states at random on the same layer.
/// </summary>
public class PickRandomAnimation : StateMachineBehaviour
{
    [SerializeField]
    string[] m_StateNames = new string[0];
 
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Pick a random state
        int i = UnityEngine.Random.Range(0, m_StateNames.Length);
        // Play the random state starting at normalized time 0
        string stateName = m_StateNames[i];
        animator.Play(stateName, layerIndex);
    }
}
