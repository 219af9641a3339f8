using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Class that drives the behavior of all things pop-up windows in the game.
/// </summary>
public class GlobalPopUpWindows : MonoBehaviour
{
    /// <summary>
    /// RectTransform that contains all individual popup windows.
    /// </summary>
    public RectTransform background;

    /// <summary>
    /// Popup window component, containing one button and one message.
    /// </summary>
    public ModalPopupWindow modalPopup;
    /// <summary>
    /// Popup window component, containing two buttons and one message.
    /// </summary>
    public ModalTwoOptionPopupWindow modalTwoOptionPopup;
    /// <summary>
    /// Progress window component, containing a progress bar, a message, and a status message.
    /// </summary>
    public ProgressPopupWindow progressPopup;

    /// <summary>
    /// Cached instance. Only the instance getter fills it; Awake reads it but never assigns it.
    /// </summary>
    private static GlobalPopUpWindows popUpWindows;

    /// <summary>
    /// Windows that are currently open. While the set is non-empty the dimmed background stays up.
    /// A HashSet means opening the same window twice counts once.
    /// </summary>
    public HashSet<object> lockObjects = new HashSet<object>();

    public static GlobalPopUpWindows instance
    {
        get
        {
            if (popUpWindows == null)
            {
                // Lazy lookup on first access, so a window placed in the scene is reused when one
                // exists.
                popUpWindows = FindObjectOfType(typeof(GlobalPopUpWindows)) as GlobalPopUpWindows;

                if (!popUpWindows)
                {
                    Debug.LogWarning("No global pop-up windows detected in scene. Instantiating a new one.");
                    // Fallback: spawn the prefab from Resources when the scene has none, so
                    // callers always get a non-null instance if the prefab loads.
                    var newPopUpWindows = Instantiate(Resources.Load("Prefabs/Pop-Up Windows")) as GameObject;
                    newPopUpWindows.name = "Pop-Up Windows";
                    popUpWindows = newPopUpWindows.GetComponent<GlobalPopUpWindows>();
                }
            }

            return popUpWindows;
        }
    }

    private void Awake()
    {
        // If another instance is already cached, this copy is destroyed. Otherwise it survives scene
        // loads only when it is the sole one in the scene.
        if (popUpWindows == null || popUpWindows == this)
        {
            if (FindObjectsOfType<GlobalPopUpWindows>().Length != 1)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            return;
        }
        
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Simulated progress run. Each 0.05 s step adds a random 0–1% of the max, about 0.5% on
    /// average, so a run takes roughly 200 steps, about 10 s, before the 2 s closing pause.
    /// </summary>
    private IEnumerator TestProgressBar(ProgressPopupWindow progressWindow)
    {
        var progress = 0f;
        var progressMax = 1f;

        while (progress < progressMax)
        {
            progress += progressMax * 0.01f * Random.value;
            progressWindow.SetProgress(progress / progressMax).SetStatusMessage("Update Status: " + (progress / progressMax * 100f).ToString("F2") + "%");
            yield return new WaitForSeconds(0.05f);
        }
        progressWindow.SetProgress(1).SetStatusMessage("All items updated! Wait a moment. Closing progress window.").SetMessage("Fake update complete!");
        yield return new WaitForSeconds(2);
        progressWindow.Close();
    }

    public void PopUpWindowOpened(System.Object e)
    {
        var popupEvent = e as PopupWindow.GlobalPopupWindowEvent;
        // The window object is the key, so a later Close of the same window balances this Add.
        lockObjects.Add(popupEvent.popupWindow);
        if(lockObjects.Count > 0)
        {
            background.gameObject.SetActive(true);
        }
    }

    public void PopUpWindowClosed(System.Object e)
    {
        var popupEvent = e as PopupWindow.GlobalPopupWindowEvent;
        lockObjects.Remove(popupEvent.popupWindow);
        // Hide the background only when the last open window has closed.
        if(lockObjects.Count == 0)
        {
            background.gameObject.SetActive(false);
        }
    }
}
