/*
 * Drives one calendar day. The calendar sets one of four states, and each state chooses between
 * the ornament view and the day-number view with glow, and sets whether the button responds. A
 * click records the visit in DateModel before changing scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    public class ActivityCalendarItem : MonoBehaviour
    {
        public int day;

        [SerializeField] Button button;
        [SerializeField] GameObject dayGameObject;
        [SerializeField] GameObject ornamentGameObject;
        [SerializeField] GameObject glow;
        [SerializeField] Image ornamentRenderer;
        [SerializeField] TextMeshProUGUI dayDateTMP;
        [SerializeField] TextMeshProUGUI ornamentDateTMP;
        [SerializeField] TextMeshProUGUI descriptionTMP;
        [SerializeField] Sprite lockedOrnament;
        [SerializeField] Sprite unlockedOrnament;
        [SerializeField] Sprite currentDayOrnament;

        SceneNavigationComponent sceneNavigationComponent;

        /// <summary>
        /// Last state set by the calendar; NavigateToDay reads it so a visit is not recorded twice.
        /// </summary>
        ActivityCalendarItemStatus status;

        void Start()
        {
            dayDateTMP.text = day.ToString();
            ornamentDateTMP.text = day.ToString();
            // Day labels and the navigation component are set here, so NavigateToDay relies on
            // Start having run.
            sceneNavigationComponent = gameObject.GetComponent<SceneNavigationComponent>();
        }

        public void Lock()
        {
            SetOrnamentMode();
            status = ActivityCalendarItemStatus.LOCKED;
            ornamentRenderer.sprite = lockedOrnament;
            // Locked is the only state whose button cannot be clicked.
            button.interactable = false;
        }

        public void Unlock()
        {
            SetOrnamentMode();
            status = ActivityCalendarItemStatus.UNLOCKED;
            ornamentRenderer.sprite = unlockedOrnament;
            button.interactable = true;
        }

        public void Visited()
        {
            // The visited look shows the day number and glow and leaves the ornament sprite as it
            // was.
            SetVisitedMode();
            status = ActivityCalendarItemStatus.VISITED;
            button.interactable = true;
        }

        public void Current()
        {
            SetOrnamentMode();
            status = ActivityCalendarItemStatus.CURRENT;
            ornamentRenderer.sprite = currentDayOrnament;
            button.interactable = true;
        }

        public void NavigateToDay()
        {
            // A visit is recorded only for a day not yet visited whose target scene passes the
            // freemium check; the scene change happens in every case.
            if (status != ActivityCalendarItemStatus.VISITED && AccessControl.SceneTraversalFreemiumCheck(sceneNavigationComponent.sceneToNavigateTo))
            {
                DateModel.instance.visitedActivity(day);
            }

            sceneNavigationComponent.GoToScene();
        }

        public void SetOrnamentMode()
        {
            ornamentGameObject.SetActive(true);
            dayGameObject.SetActive(false);
            glow.SetActive(false);
        }

        public void SetVisitedMode()
        {
            ornamentGameObject.SetActive(false);
            dayGameObject.SetActive(true);
            glow.SetActive(true);
        }
    }
}
