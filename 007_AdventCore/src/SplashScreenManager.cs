/*
 * Shows the splash for displayTime seconds, two by default. It then loads updateSceneName on
 * non-mobile devices and mobileLoginSceneName on mobile ones.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Core
{
    public class SplashScreenManager : MonoBehaviour
    {
        public float displayTime = 2f;
        public string mobileLoginSceneName = "Update_Mobile";
        public string desktopLoginSceneName = "Update_Desktop";
        public string updateSceneName = "UpdateScene";
        IEnumerator Start()
        {
            // Wait for the specified display time
            yield return new WaitForSeconds(displayTime);
            
            // Go to the next scene
            goToNextScene();
        }

        void goToNextScene()
        {
            // Non-mobile devices return early, so only mobile devices reach the login scene load.
            if (!DeviceUtils.isMobileDevice())
            {
                SceneManager.LoadScene(updateSceneName);
                return;
            }

            SceneManager.LoadScene(mobileLoginSceneName);
        }
    }
}
