/*
 * Decides whether the app runs on a small mobile device from a phone check, the handheld device
 * type, and a screen diagonal worked out from pixel size and dpi.
 */
using UnityEngine;

namespace Advent.Core
{
    public static class DeviceUtils
    {
        /// <summary>
        /// The shown iOSUtils.isPhone always returns false, so the handheld check and the size
        /// limit decide: with the default of 7, a 5-inch handheld counts as mobile and a 10-inch
        /// one does not.
        /// </summary>
        public static bool isMobile(int maxSize = 7)
        {
            if (iOSUtils.isPhone() ||
                (isMobileDevice() && DeviceDiagonalSizeInInches() < maxSize))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// In the editor the value can force the desktop or the mobile answer; a player asks the
        /// device.
        /// </summary>
        public static bool isMobile(AssetManager.CheckConditionality.EditorValues editorValue)
        {
            if (Application.isEditor && editorValue != AssetManager.CheckConditionality.EditorValues.NONE)
            {
                return editorValue == AssetManager.CheckConditionality.EditorValues.FORCE_MOBILE;
            }

            return isMobile();
        }

        public static bool isMobileDevice()
        {
            return UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld;
        }

        public static float DeviceDiagonalSizeInInches()
        {
            // Pixels divided by dots per inch give inches; 1080 by 1920 pixels at 440 dpi is about
            // 2.45 by 4.36 inches, a 5.0-inch diagonal.
            float screenWidth = Screen.width / Screen.dpi;
            float screenHeight = Screen.height / Screen.dpi;

            float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
            return diagonalInches;
        }
    }
}
