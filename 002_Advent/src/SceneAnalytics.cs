using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Advent.Core;

/// <summary>
/// Reports time spent in a scene when navigation starts or the app quits.
/// </summary>
public class SceneAnalytics : MonoBehaviour
{
    private float timeSpentInScene;

    //If we stated the scene and didn't quit,
    //this probably means we were going to another scene. For some reason, we can't 
    //send events when the user is actually quitting! so this seems to be the best course.
    private const float triggerSceneEndDuration = 3; 

    private void Start()
    {
        EventManager.instance.AddEventListener("onPrenavigation", OnSceneExit);
    }

    private void Update()
    {
        timeSpentInScene += Time.deltaTime;
    }

    private void OnSceneExit(object e = null)
    {
        // Visits of 3 seconds or less are not reported; the timer resets either way.
        if(timeSpentInScene > triggerSceneEndDuration)
        {
            string sceneName = SceneManager.GetActiveScene().name;

            // Mobile builds send screen_view with screen_name; others send page_view with
            // page_title.
            if (DeviceUtils.isMobileDevice())
            {
                var messageData_mobile = new Dictionary<string, object>{
                    { "screen_name", sceneName},
                    { "timeSpentInScene", timeSpentInScene}
                };
                EventManager.instance.DispatchEvent("screen_view", messageData_mobile);
            }
            else
            {
                var messageData_web = new Dictionary<string, object>{
                    { "page_title", sceneName},
                    { "timeSpentInScene", timeSpentInScene}
                };

                EventManager.instance.DispatchEvent("page_view", messageData_web);
            }
        }

        timeSpentInScene = 0;
    }

    void OnApplicationQuit()
    {
        OnSceneExit();
    }

    [ContextMenu("Debug Send Scene Exit Event")]
    public void DebugSendSceneExitEvent()
    {
        OnSceneExit();
    }
}
