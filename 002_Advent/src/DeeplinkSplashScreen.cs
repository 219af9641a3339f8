/*
 * Shows for displayTime seconds and then loads the next scene. On desktop it loads "UpdateScene"
 * when no deep-link token has been stored yet, and "LoginScreen" otherwise; on every other device
 * type it loads "LoginScreen".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeeplinkSplashScreen : MonoBehaviour
{
    //how long to be displayed for
    public float displayTime = 2.0f;

    IEnumerator Start()
    {
        //wait for delay
        yield return new WaitForSeconds(displayTime);

        // Load the next scene
        goToNextScene();
    }

    void goToNextScene()
    {
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            if (!PlayerPrefs.HasKey(BootstrapDeepLinkHandler.DeepLinkTokenKey))
            {
                SceneManager.LoadScene("UpdateScene");
                return;
            }
            SceneManager.LoadScene("LoginScreen");
            return;
        }
        
        SceneManager.LoadScene("LoginScreen");
    }
}
