/*
 * Win-dialog button handler that returns to the last hub scene with a fade.
 */
using UnityEngine;
using Advent.Core;

public class NonogramWinModalDonePlaying : MonoBehaviour
{
    public void donePlaying()
    {
        SceneNavigator.GoToLastHub(SceneTransitionType.fade);
    }

}
