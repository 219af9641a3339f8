/*
 * Applies a person state by setting the animator's CurrentWalker integer and firing SwitchWalker.
 */
using UnityEngine;

public class TablePicker : MonoBehaviour
{
    public Animator myAnimator;

    public void PickNewPerson(int personState)
    {
        myAnimator.SetInteger("CurrentWalker", personState);
        myAnimator.SetTrigger("SwitchWalker");
    }
}
