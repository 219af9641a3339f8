using System;
using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// The calendar's notion of today, and what the player has done per day (activities visited,
    /// presents opened), kept in PlayerPrefs.
    /// Days are 1-based. Before December the day is 0 (outside the calendar); in December it is
    /// the date, up to MAX_DAYS; from the 26th of December through January the calendar is over
    /// (day MAX_DAYS, past Christmas).
    /// </summary>
    public class DateModel
    {
        private const string VISITED_ACTIVITY_KEY_PREFIX = "VISITED_ACTIVITY_DAY_";
        private const string OPENED_PRESENT_KEY_PREFIX = "OPENED_PRESENT_DAY_";

        // Night runs from 17:00 to 6:59.
        private const int NIGHT_START_HOUR = 17;
        private const int NIGHT_END_HOUR = 7;

        private static DateModel dateModel;

        public static DateModel instance
        {
            get
            {
                if (dateModel == null)
                {
                    dateModel = new DateModel();
                }
                return dateModel;
            }
        }

        public DateTime getCurrentTime()
        {
            return DateTime.Now;
        }

        public int CurrentCalendarDay
        {
            get
            {
                DateTime now = getCurrentTime();

                if (now.Month == 12)
                {
                    return Mathf.Min(now.Day, DateModelConfig.MAX_DAYS);
                }
                if (now.Month == 1)
                {
                    return DateModelConfig.MAX_DAYS;
                }
                return 0;
            }
        }

        public bool isPastChristmas()
        {
            DateTime now = getCurrentTime();
            return (now.Month == 12 && now.Day > DateModelConfig.MAX_DAYS) || now.Month == 1;
        }

        /// <summary>
        /// True once the last day is over, so no day is "today" any more.
        /// </summary>
        public bool hasCalendarFinished()
        {
            return isPastChristmas();
        }

        public bool isNight()
        {
            int hour = getCurrentTime().Hour;
            return hour >= NIGHT_START_HOUR || hour < NIGHT_END_HOUR;
        }

        /// <summary>
        /// One entry per calendar day; index 0 is day 1.
        /// </summary>
        public bool[] VisitedActivities
        {
            get
            {
                bool[] visited = new bool[DateModelConfig.MAX_DAYS];
                for (int i = 0; i < visited.Length; i++)
                {
                    visited[i] = PlayerPrefs.GetInt(VISITED_ACTIVITY_KEY_PREFIX + (i + 1), 0) == 1;
                }
                return visited;
            }
        }

        /// <summary>
        /// Days outside 1..MAX_DAYS are ignored.
        /// </summary>
        public void visitedActivity(int day)
        {
            if (day < 1 || day > DateModelConfig.MAX_DAYS)
            {
                return;
            }
            PlayerPrefs.SetInt(VISITED_ACTIVITY_KEY_PREFIX + day, 1);
        }

        public bool HasPresentBeenOpened(int day)
        {
            return PlayerPrefs.GetInt(OPENED_PRESENT_KEY_PREFIX + day, 0) == 1;
        }

        public void openedPresent(int day)
        {
            PlayerPrefs.SetInt(OPENED_PRESENT_KEY_PREFIX + day, 1);
        }

        public void resetCalendar()
        {
            for (int day = 1; day <= DateModelConfig.MAX_DAYS; day++)
            {
                PlayerPrefs.DeleteKey(VISITED_ACTIVITY_KEY_PREFIX + day);
                PlayerPrefs.DeleteKey(OPENED_PRESENT_KEY_PREFIX + day);
            }
        }
    }
}
