/*
 * Before the first scene loads, a windowed player gets the saved window size, or the size of entry
 * 1 of the acceptable resolution list when none is saved. After one frame, goToScene is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Core
{
    public class BootstrapManager : MonoBehaviour
    {
        public string goToScene;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnBeforeSceneLoadRuntimeMethod() {
            if (!Screen.fullScreen)
            {
                var supportedResolutions = ResolutionSettings.pickAcceptableResList();
                // ResolutionSettings writes these same PlayerPrefs keys, and SettingsManager keeps
                // them through logout.
                var width = PlayerPrefs.HasKey("Windowed_size_width") ? PlayerPrefs.GetInt("Windowed_size_width") : supportedResolutions[1].width;
                var height = PlayerPrefs.HasKey("Windowed_size_height") ? PlayerPrefs.GetInt("Windowed_size_height") : supportedResolutions[1].height;
            
                Screen.SetResolution(width, height, false, 60);
            }
        }

        IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            
            SceneManager.LoadScene(goToScene);

        }
    }
}
