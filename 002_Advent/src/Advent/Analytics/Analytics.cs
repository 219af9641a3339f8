/*
 * Routes app analytics events to Google Analytics and, when enabled in the inspector, to Unity
 * Analytics, from one persistent singleton. Awake sets up the singleton, which then subscribes to
 * EventManager events, starts Unity data collection and logs a launch event. Each subscribed
 * handler forwards its payload, cast to a string-keyed dictionary, through LogEvent. LogEvent is
 * the single fan-out point: it may tag the payload for debug mode, then passes the same dictionary
 * to every backend. Other code reports finished games through the public OnGameComplete.
 */
using UnityEngine;
using Advent.Core;
using System.Collections.Generic;
using DreamTeamMobile;
using Unity.Services.Analytics;

namespace Advent.Analytics
{
    public class Analytics : MonoBehaviour
    {
        bool firebaseInitialized = false;
        /// <summary>
        /// Set to true in Initialize only after setup, so every event logged from then on, the
        /// launch event included, reaches Google Analytics and can get the debug tag.
        /// </summary>
        bool useGa4 = false;
        [SerializeField] bool useUnityAnalytics = false;
        /// <summary>
        /// When set together with useGa4, LogEvent adds debug_mode = 1 to each event's parameters.
        /// </summary>
        [SerializeField] bool DebugMode = false;

        public static Analytics instance;

        private void Awake()
        {
            SingletonSetup();
        }

        private void Initialize()
        {
            EventListenerSetup();

            FirebaseSetup();

            UnityAnalyticsSetup();

            useGa4 = true;

            LogEvent(AnalyticsEvents.AdventLaunched);
        }

        private void EventListenerSetup()
        {
            // Login is matched by a literal event name, while the other listeners reuse
            // AnalyticsEvents constants as both the EventManager key and the analytics event name.
            EventManager.instance.AddEventListener("onLoginSuccessful", OnUserLoggedIn);
            EventManager.instance.AddEventListener(AnalyticsEvents.SceneExitDesktop, OnSceneExitDesktop);
            EventManager.instance.AddEventListener(AnalyticsEvents.SceneExitMobile, OnSceneExitMobile);
            EventManager.instance.AddEventListener(AnalyticsEvents.PurchaseFailed, OnPurchaseFailed);
            EventManager.instance.AddEventListener(AnalyticsEvents.BuilderShared, OnBuilderShared);
        }

        private void SingletonSetup()
        {
            // A second copy destroys its own GameObject and returns before Initialize, so
            // listeners are added and the launch event is logged only by the instance that is
            // kept.
            if (instance != null && instance != gameObject)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            // Kept across scene loads so its EventManager listeners stay registered.
            DontDestroyOnLoad(gameObject);
            Initialize();
        }

        private void FirebaseSetup()
        {
        }

        private void InitializeFirebase()
        {
        }

        private void SetFirebaseUserId()
        {
        }

        void UnityAnalyticsSetup()
        {
            if (useUnityAnalytics)
                AnalyticsService.Instance.StartDataCollection();
        }

        void OnUserLoggedIn(object e)
        {
            SetFirebaseUserId();
            UnityAnalyticsSetup();
        }

        void OnSceneExitDesktop(object e)
        {
            // The scene-exit and purchase-failed handlers require the payload to be a
            // Dictionary<string, object>; any other payload type throws InvalidCastException at
            // the cast.
            Dictionary<string, object> options = (Dictionary<string, object>)e;
            LogEvent(AnalyticsEvents.SceneExitDesktop, options);
        }

        void OnSceneExitMobile(object e)
        {
            Dictionary<string, object> options = (Dictionary<string, object>)e;
            LogEvent(AnalyticsEvents.SceneExitMobile, options);
        }

        void OnPurchaseFailed(object e)
        {
            Dictionary<string, object> options = (Dictionary<string, object>)e;
            LogEvent(AnalyticsEvents.PurchaseFailed, options);
        }

        void OnBuilderShared(object e)
        {
            // The payload is ignored and the event is sent with no parameters.
            LogEvent(AnalyticsEvents.BuilderShared);
        }

        public void OnGameComplete(string gameName, bool didWin, Dictionary<string, object> @params = null)
        {
            if (@params == null)
                @params = new Dictionary<string, object>();

            // These keys are added to the caller's own dictionary, which must not already hold
            // them or Add throws. Example: OnGameComplete("Snow", true) sends level_end with
            // level_name = Snow and success = 1.
            @params.Add("level_name", gameName);
            @params.Add("success", didWin ? 1 : 0);
            LogEvent(AnalyticsEvents.GameOver, @params);
        }

        void LogEvent(string eventName, Dictionary<string, object> options = null)
        {
            if (DebugMode && useGa4)
            {
                // When options is given, debug_mode is added to that same dictionary, so the
                // caller's object is changed and must not already hold the key.
                if (options != null)
                    options.Add("debug_mode", 1);
                else
                    options = new Dictionary<string, object>() { { "debug_mode", 1 } };
            }
            LogFirebaseEvent(eventName, options);
            if (useGa4)
            {
                GoogleAnalytics.Instance.TrackEvent(eventName, options);
            }

            LogUnityAnalyticsEvent(eventName, options);
        }

        void LogFirebaseEvent(string eventName, Dictionary<string, object> options)
        {
        }

        void LogUnityAnalyticsEvent(string eventName, Dictionary<string, object> options)
        {
            if (useUnityAnalytics)
            {
                CustomEvent e = new CustomEvent("page_view");
                // A null options still records the event, just with no parameters.
                if (options != null)
                {
                    foreach (var option in options)
                    {
                        e.Add(option.Key, option.Value);
                    }
                }
                AnalyticsService.Instance.RecordEvent(e);
            }
        }
    }
}
