// Stand-in for Unity Analytics (Unity.Services.Analytics): nothing is sent; recorded events are kept in memory
// (Recorded) once data collection has started.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Services.Analytics
{
    public class CustomEvent
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public CustomEvent(string name) { Name = name; }

        public string Name { get; }
        public IReadOnlyDictionary<string, object> Parameters => parameters;

        public void Add(string key, object value) => parameters[key] = value;
    }

    public interface IAnalyticsService
    {
        void StartDataCollection();
        void RecordEvent(CustomEvent e);
    }

    public static class AnalyticsService
    {
        static StandInAnalyticsService instance;
        static AnalyticsService() { StandIn.OnReset += () => instance = null; }

        public static IAnalyticsService Instance => instance ??= new StandInAnalyticsService();

        /// <summary>Stand-in only: the events recorded while data collection was on.</summary>
        public static IReadOnlyList<CustomEvent> Recorded => ((StandInAnalyticsService)Instance).recorded;

        sealed class StandInAnalyticsService : IAnalyticsService
        {
            internal readonly List<CustomEvent> recorded = new List<CustomEvent>();
            bool collecting;

            public void StartDataCollection() => collecting = true;

            public void RecordEvent(CustomEvent e)
            {
                if (collecting) recorded.Add(e);
            }
        }
    }
}
