/*
 * Lets the player pick a resolution and fullscreen or windowed mode through two dropdowns.
 * pickAcceptableResList reduces the display's resolutions to distinct sizes at least 800 wide
 * whose ratio is supported or matches a reference entry, and that list fills the resolution
 * dropdown. A chosen resolution is applied at 60 Hz and, when windowed, saved to PlayerPrefs.
 * Switching mode rebuilds the list, reapplies a resolution and refreshes the dropdown.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Advent.Core
{
    public class ResolutionSettings : MonoBehaviour
    {
        public TMP_Dropdown dropdown;
        public TMP_Dropdown fullscreenDropdown;
        /// <summary>
        /// Compared as strings with GetAspectRatio output, so entries must be written the way it
        /// writes them, such as 16:9 or 16:10.
        /// </summary>
        public static string[] supportedAspectRatios =
        {
            "4:3", "5:4", "8:5", "16:9", "16:10", "21:9"
        };

        public TextMeshProUGUI screenModeTitle;
        public TextMeshProUGUI screenModeText;
        
        private List<Resolution> supportedResolutions;
        private List<TMP_Dropdown.OptionData> dropdownData;
        private Resolution currentPickedRes;
        private float currentAR;
        private bool isFullScreen;
        /// <summary>
        /// Narrower resolutions are dropped: 800x600 stays, 640x480 goes.
        /// </summary>
        public static int minWidthResolution = 800;
        private void Awake()
        {
            isFullScreen = Screen.fullScreen;
            currentPickedRes.width = Screen.width;
            currentPickedRes.height = Screen.height;
            
            supportedResolutions = pickAcceptableResList();
            
            updateDropdownList(supportedResolutions);
            dropdown.onValueChanged.AddListener(SelectNewResolution);

            // The listener is attached before the value is set, so a change fires
            // SelectNewScreeMode. Because isFullScreen already matches the screen, its toggle does
            // nothing and only the mode texts update.
            fullscreenDropdown.onValueChanged.AddListener(SelectNewScreeMode);
            if (isFullScreen)
            {
                fullscreenDropdown.value = 0;
            }
            else
            {
                fullscreenDropdown.value = 1;
            }
        }

        public static List<Resolution> pickAcceptableResList()
        {
            var acceptable = new List<Resolution>();

            // Rebuilding each Resolution from width and height alone lets Distinct merge entries
            // that differ only in refresh rate, so 1920x1080 at 60 and 144 Hz become one.
            var smallest = Screen.resolutions.Select(resolution => new Resolution
            {
                width = resolution.width,
                height = resolution.height
            }).Distinct().ToArray().Where(resolution => resolution.width >= minWidthResolution).ToArray();
            
            // The last remaining entry sets the reference ratio. Any size with that ratio is kept
            // even when the ratio is not in supportedAspectRatios, such as 64:27 from 2560x1080.
            var min = smallest[smallest.Length - 1];
            
            var idealSize = GetAspectRatio(min.width, min.height);
            foreach (var cur in smallest)
            {
                var curSize = GetAspectRatio(cur.width, cur.height);
                if (idealSize == curSize || System.Array.IndexOf(supportedAspectRatios, curSize) != -1)
                {
                    acceptable.Add(cur);
                }
            }
            // Callers rely on positions in this reversed order: index 0 for fullscreen and index 1
            // as the windowed default.
            acceptable.Reverse();
            return acceptable;
        }

        void updateDropdownList(List<Resolution> supported)
        {
            dropdown.ClearOptions();

            int matchingIndex = 0;
            dropdownData = new List<TMP_Dropdown.OptionData>();
            for (int i = 0; i < supported.Count; ++i)
            {
                dropdownData.Add(new TMP_Dropdown.OptionData()
                {
                    text = string.Format("{0}x{1}", supported[i].width, supported[i].height)
                });
                // When no entry matches the current size, matchingIndex stays 0 and the first
                // entry is shown.
                if (currentPickedRes.width == supported[i].width)
                {
                    if (currentPickedRes.height == supported[i].height)
                    {
                        matchingIndex = i;
                    }
                }
            }

            dropdown.AddOptions(dropdownData);
            // Setting value can fire onValueChanged when it changes, which calls
            // SelectNewResolution once Awake has attached it.
            dropdown.value = matchingIndex;
        }

        void fullscreenResUpdate()
        {
            SelectNewResolution(0);
        }

        void windowedResUpdate()
        {
            int width, height;
            // Uses the saved window size, or entry 1's size when none is saved, then selects that
            // entry's index. A saved size missing from the new list falls back to index 1.
            width = PlayerPrefs.HasKey("Windowed_size_width") ? PlayerPrefs.GetInt("Windowed_size_width") : supportedResolutions[1].width;
            height = PlayerPrefs.HasKey("Windowed_size_height") ? PlayerPrefs.GetInt("Windowed_size_height") : supportedResolutions[1].height;
            for (int i = 0; i < supportedResolutions.Count; ++i)
            {
                if (supportedResolutions[i].width == width)
                {
                    if (supportedResolutions[i].height == height)
                    {
                        SelectNewResolution(i);
                        return;
                    }
                }
            }
            
            SelectNewResolution(1);
        }

        public void SelectNewResolution(int option)
        {
            if (option < 0 || option >= supportedResolutions.Count)
            {
                return;
            }
            
            currentPickedRes = supportedResolutions[option];
            
            // Only windowed sizes are saved, so fullscreen choices do not overwrite the window
            // size restored at startup.
            if (!isFullScreen)
            {
                PlayerPrefs.SetInt("Windowed_size_width", currentPickedRes.width);
                PlayerPrefs.SetInt("Windowed_size_height", currentPickedRes.height);
            }
            Screen.SetResolution(currentPickedRes.width, currentPickedRes.height, isFullScreen, 60);
        }

        public void ToggleFullScreen()
        {
            if (!isFullScreen)
            {
                // The flag is set before fullscreenResUpdate so entry 0 is not saved as the window
                // size. The dropdown is rebuilt last so it highlights that choice.
                isFullScreen = true;
                Screen.fullScreen = true;
                supportedResolutions = pickAcceptableResList();
                fullscreenResUpdate();
                updateDropdownList(supportedResolutions);
            }
        }

        public void ToggleWindowed()
        {
            if (isFullScreen)
            {
                // Clearing the flag first lets SelectNewResolution save the restored window size.
                isFullScreen = false;
                Screen.fullScreen = false;
                supportedResolutions = pickAcceptableResList();
                windowedResUpdate();
                updateDropdownList(supportedResolutions);
            }

        }

        public void SelectNewScreeMode(int option)
        {
            if (option == 0)
            {
                ToggleFullScreen();
                if (screenModeTitle != null)
                {
                    screenModeTitle.text = "Fullscreen Mode";
                }
                if (screenModeText != null)
                {
                    screenModeText.text =
                        "The application is currently in fullscreen mode for an immersive experience. Switch to windowed mode by selecting that option above.";
                }
            }
            else
            {
                ToggleWindowed();
                if (screenModeTitle != null)
                {
                    screenModeTitle.text = "Windowed Mode";
                }
                if (screenModeText != null)
                {
                    screenModeText.text =
                        "The application is currently in windowed mode, allowing you to move the application. Switch to fullscreen mode by selecting that option above.";

                }
            }
        }
        
        /// <summary>
        /// Divides by the greatest common divisor: 1920x1080 divides by 120 to give 16:9, and
        /// 1280x800 divides by 160 to give 8:5, which is rewritten as 16:10.
        /// </summary>
        public static string GetAspectRatio(int width, int height)
        {
            var gcm = greatestCommonDenominator(width, height);

            var _widthAspect = width / gcm;
            var _heightAspect = height / gcm;

            // express 8:5 as 16:10
            if(_widthAspect == 8 && _heightAspect == 5)
            {
                _widthAspect = 16;
                _heightAspect = 10;
            }
            return string.Format("{0}:{1}", _widthAspect, _heightAspect);
        }

        /// <summary>
        /// Euclid's algorithm: for 1920 and 1080 the pairs run (1920,1080), (1080,1920),
        /// (840,1080), (240,840), (120,240), (0,120), returning 120.
        /// </summary>
        private static int greatestCommonDenominator(int a, int b)
        {
            if(a == 0)
                return b;
            else
                return greatestCommonDenominator(b % a, a);
        }

        /// <summary>
        /// Returns a*b/gcd; 4 and 6 give 24/2 = 12.
        /// </summary>
        static int lowestCommonDenominator(int a, int b)
        {
            return a * b / greatestCommonDenominator(a, b);
        }

        public void Refresh()
        {
            supportedResolutions = pickAcceptableResList();
            // Only windowed mode reapplies a resolution here; fullscreen just rebuilds the list.
            if (!isFullScreen)
            {
                windowedResUpdate();
            }
            updateDropdownList(supportedResolutions);
        }

        public void OnEnable()
        {
            supportedResolutions = pickAcceptableResList();
            updateDropdownList(supportedResolutions);
        }
    }
}
