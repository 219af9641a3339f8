/*
 * Broadcasts a ResetCalendarFlow event with no payload when the button is clicked.
 */
using UnityEngine;
using Advent.Core;

public class ResetFlowButton : MonoBehaviour
{
    public void onResetCalendarClicked()
    {
        EventManager.instance.DispatchEvent("ResetCalendarFlow", null);
    }
}
