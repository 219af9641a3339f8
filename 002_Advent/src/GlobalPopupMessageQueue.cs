/*
 * Stores popup requests as deferred actions in one static queue. Each action, when invoked, reuses
 * a single popup window from GlobalPopUpWindows, clears it, then sets message, button texts and
 * callbacks before opening it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GlobalPopupMessageQueue : MonoBehaviour
{
    /// <summary>
    /// Static, so one queue is shared by all instances; first-in, first-out order decides which
    /// message shows first.
    /// </summary>
    public static Queue<Action> messageQueue = new Queue<Action>();

    public static void ModalPopUpMessage(string messageText, string buttonText, Action buttonAction = null )
    {
        messageQueue.Enqueue(() => 
        {
            // Reset runs first so text and listeners from an earlier message don't carry over. A
            // null buttonAction still closes the window, because SetButtonAction adds Close before
            // the wrapped action.
            GlobalPopUpWindows.instance.modalPopup .Reset()
            .SetButtonAction(() => { buttonAction?.Invoke(); })
            .SetButtonText(buttonText)
            .SetMessage(messageText)
            .Open();
        });
    }

    public static void ModalTwoOptionPopUpMessage(string messageText, string leftButtonText, string rightButtonText, Action leftButtonAction = null, Action rightButtonAction = null)
    {
        messageQueue.Enqueue(() =>
        {
            GlobalPopUpWindows.instance.modalTwoOptionPopup.Reset()
            .SetLeftButtonAction(() => { leftButtonAction?.Invoke(); })
            .SetLeftButtonText(leftButtonText)
            .SetRightButtonAction(() => { rightButtonAction?.Invoke(); })
            .SetRightButtonText(rightButtonText)
            .SetMessage(messageText)
            .Open();
        });
    }
}
