// Stand-in for the DreamTeamMobile Google Analytics 4 plugin: nothing is sent; every tracked event is kept in memory
// (Events), with a copy of its parameters as they were when tracked.
using System.Collections.Generic;
using UnityEngine;

namespace DreamTeamMobile
{
    public class GoogleAnalytics
    {
        static GoogleAnalytics instance;
        static GoogleAnalytics() { StandIn.OnReset += () => instance = null; }

        public static GoogleAnalytics Instance => instance ??= new GoogleAnalytics();

        /// <summary>Stand-in only: the tracked events in order.</summary>
        public readonly List<(string name, Dictionary<string, object> parameters)> Events = new List<(string, Dictionary<string, object>)>();

        public void TrackEvent(string eventName, Dictionary<string, object> parameters = null) =>
            Events.Add((eventName, parameters == null ? null : new Dictionary<string, object>(parameters)));
    }
}
