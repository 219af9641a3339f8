/*
 * Creates one calendar under this canvas, desktop or mobile by device check, and shows or hides it
 * together with an overlay. An isVisible flag lets a single button toggle it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    public class ActivityCalendarCanvas : MonoBehaviour
    {
        public GameObject desktopCalendar;
        public GameObject mobileCalendar;
        [SerializeField] GameObject overlay;
        
        ActivityCalendar activityCalendar;
        private bool isVisible;

        void Start()
        {
            // Only one prefab is instantiated. activityCalendar must come from it before the exit
            // button is wired, and Show, Hide and the toggle all depend on Start having run.
            if (!DeviceUtils.isMobile())
            {
                GameObject prefab = Instantiate(desktopCalendar, transform);
                activityCalendar = prefab.GetComponent<ActivityCalendar>();
            }
            else
            {
                GameObject prefab = Instantiate(mobileCalendar, transform);
                activityCalendar = prefab.GetComponent<ActivityCalendar>();
            }
            
            activityCalendar.exitButton.onClick.AddListener(HideActivityCalendar);
            // Hiding right after creation starts the calendar closed, with isVisible false to
            // match.
            HideActivityCalendar();
        }
        
        public void ShowActivityCalendar()
        {
            activityCalendar.gameObject.SetActive(true);
            overlay.SetActive(true);
            isVisible = true;
        }

        public void HideActivityCalendar()
        {
            activityCalendar.gameObject.SetActive(false);
            overlay.SetActive(false);
            isVisible = false;
        }

        public void onActivityCalendarButtonClick()
        {
            if (isVisible)
            {
                HideActivityCalendar(); 
            } else {
                ShowActivityCalendar();
            }
        }
    }
}
