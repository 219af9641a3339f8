/*
 * Loads the free-tier settings from a Resources asset into static fields after the first scene
 * loads, and keeps the unlock state in PlayerPrefs as two integer flags. Either flag set to 1
 * counts as unlocked. Logout zeroes both flags, clears the stored user and auth identifiers,
 * raises JustLoggedOut and dispatches "onLogoutSuccessful". SceneTraversalFreemiumCheck gates
 * scenes by device type, then unlock state, then the configured scene list. Initialize must run
 * before that list check, because the list stays null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Advent.Core
{
    /// <summary>
    /// A class used to track the calendar unlock state, the scenes free users
    /// may visit, and logging out.
    /// </summary>
    public class AccessControl : MonoBehaviour
    {
        public static string PLAYERPREF_EXPERIENCE_UNLOCKED_KEY = "full_calendar_exp";
        public static string DEVICE_SUCCESSFULLY_PURCHASED_KEY = "calendar_purchased";
        public static bool JustLoggedOut = false;
        public static int FinalFreemiumDay;
        public static List<string> FreemiumAccessableScenes;

        [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void Initialize()
        {
            var config = Resources.Load<AccessControlScriptableObject>("AccessControlConfig");
            // Falls back to the default asset when "AccessControlConfig" is not found, and both
            // fields are then read from whichever asset loaded.
            if (!config) config = Resources.Load<AccessControlScriptableObject>("AccessControlConfig_Default");
            FreemiumAccessableScenes = config.FreemiumAccessableScenes;
            FinalFreemiumDay = config.FinalFreemiumDay;
        }

        public static void AdvanceAfterValidation()
        {
            Debug.Log("[Access Control] AdvanceAfterValidation()");
            // Loads the main scene with a color transition, with the external product data fetch
            // listed as a loader step.
            LoaderManager.instance.Load(new LoaderSettings
            {
                nextScenes = new string[] { SceneNavigator.mainScene.sceneName },
                loaderFunctionsSync = new List<LoaderStep> { new LoaderStep(LoaderManager.getExternalProductData)},
                transitionType = SceneTransitionType.COLOR
            });
        }

        public static void Logout()
        {
            Debug.Log("[Access Control] Logout()");
            // Zeroing both flags makes FullCalendarExperienceUnlocked return false until one of
            // them is set to 1 again.
            PlayerPrefs.SetInt(AccessControl.PLAYERPREF_EXPERIENCE_UNLOCKED_KEY, 0);
            PlayerPrefs.SetInt(AccessControl.DEVICE_SUCCESSFULLY_PURCHASED_KEY, 0);
            PlayerPrefs.SetString("JANUSUserID", string.Empty);
            PlayerPrefs.SetString(Advent.API.AGIApiManager.AUTH_KEY, string.Empty);
            PlayerPrefs.SetInt("AnonUser", 0);
            PlayerPrefs.SetInt("DebugActivation", 0);

            // The flag is static, so it survives scene loads and other code can read it later.
            JustLoggedOut = true;

            EventManager.instance.DispatchEvent("onLogoutSuccessful", new EventData());
        }
        
        // Checks PlayerPrefs for the flag indicating that the user has unlocked the calendar (full calendar experience).
        public static bool FullCalendarExperienceUnlocked()
        {
            // A missing key reads as 0, and either flag at exactly 1 unlocks. For example,
            // purchased=1 with unlocked=0 still returns true.
            if(PlayerPrefs.GetInt(PLAYERPREF_EXPERIENCE_UNLOCKED_KEY, 0) != 1 && PlayerPrefs.GetInt(DEVICE_SUCCESSFULLY_PURCHASED_KEY, 0) != 1)
            {
                return false;
            }
            
            return true;
        }

        public static void SetFullCalendarExperienceUnlock()
        {
            PlayerPrefs.SetInt(PLAYERPREF_EXPERIENCE_UNLOCKED_KEY, 1);
        }

        public static void SetLocalDeviceSuccessfullyPurchased()
        {
            PlayerPrefs.SetInt(DEVICE_SUCCESSFULLY_PURCHASED_KEY, 1);
        }

        public static bool SceneTraversalFreemiumCheck(string sceneName)
        {
            // Checks run in order: desktop devices pass first, then unlocked users, then scene
            // names in the configured list.
            if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Desktop) return true;
            if(FullCalendarExperienceUnlocked()) return true;
            if(FreemiumAccessableScenes.Contains(sceneName)) return true;

            return false;
        }
    }
}
