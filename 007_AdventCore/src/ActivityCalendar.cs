/*
 * Builds the calendar's item list once from the children of a configured container, then restyles
 * every item from the shared DateModel each time the calendar is enabled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    public class ActivityCalendar : MonoBehaviour
    {
        [SerializeField] GameObject activityCalendarItemsGameObject;
        
        public Button exitButton;

        ActivityCalendarItem[] calendarItems;

        void Awake()
        {
            calendarItems = HelperChildren.GetChildren(activityCalendarItemsGameObject)
                .Select(item => item.GetComponent<ActivityCalendarItem>()).ToArray();
        }

        void OnEnable()
        {
            updateCalendar();
        }

        public void updateCalendar()
        {
            foreach (var item in calendarItems)
            {
                if (item == null) continue;

                var day = item.day;

                // Order matters: future days lock first, then day 0 or a visited day (day 1 reads
                // index 0) shows as visited, then the current day while the calendar is
                // unfinished. With current day 5, unvisited day 3 unlocks and day 6 locks.
                if (day > DateModel.instance.CurrentCalendarDay)
                {
                    item.Lock();
                } else if (day == 0 || DateModel.instance.VisitedActivities[day-1])
                {
                    item.Visited();
                } else if (day == DateModel.instance.CurrentCalendarDay && !DateModel.instance.hasCalendarFinished())
                {
                    item.Current();
                } else
                {
                    item.Unlock();
                }
            }
        }
    }
}
