/*
 * Checks the app's analytics: the launch event, per-scene time reports that differ between desktop
 * and phone, Unity Services start-up, and the PlayerPrefs flag that passes a review request to the
 * review scene. Tests read events back through Tracked. They advance time with StandIn.Seconds and
 * let each scene change take effect with StandIn.Step.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using DreamTeamMobile;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Advent.Tests.Store
{
    /// <summary>The persistent analytics object, the per-scene time reporter, Unity Services start-up and the review flag.</summary>
    public class AnalyticsTests : EngineTest
    {
        /// <summary>
        /// Each entry pairs an event name with its parameter dictionary, in the order the events
        /// were sent.
        /// </summary>
        static List<(string name, Dictionary<string, object> parameters)> Tracked => GoogleAnalytics.Instance.Events;

        [Fact]
        public void DesktopTracksLaunch_PageViewWithTimeOnNavigation()
        {
            Device("Desktop");
            Make<Analytics.Analytics>();
            Assert.Equal("AdventLaunched", Tracked.Single().name);

            Make<SceneAnalytics>();
            // Four seconds in Boot should come back as timeSpentInScene, so the check below
            // accepts any value within 0.1 of 4.
            StandIn.Seconds(4);
            SceneNavigator.GoToScene("HomeInterior_Art");
            // The page_view is read only after a step, once the scene change has run.
            StandIn.Step();
            var view = Tracked.Last().parameters;
            Assert.Equal(("page_view", "Boot"), (Tracked.Last().name, view["page_title"]));
            Assert.InRange((float)view["timeSpentInScene"], 3.9f, 4.1f);
        }

        [Fact]
        public void PhoneSendsScreenViewsOnlyForVisitsOverThreeSeconds_ASecondAnalyticsObjectLeaves()
        {
            Make<Analytics.Analytics>();
            // A second Analytics object removes itself within a frame. Unity's overloaded == then
            // makes the destroyed object compare equal to null.
            var second = Make<Analytics.Analytics>();
            StandIn.Step();
            Assert.True(second == null);

            Make<SceneAnalytics>();
            // Two seconds is under the three-second threshold, so leaving the first scene sends
            // nothing. Only the five-second visit to MainScene produces a screen_view.
            StandIn.Seconds(2);
            SceneNavigator.GoToMainScene();
            StandIn.Step();
            Make<SceneAnalytics>();
            StandIn.Seconds(5);
            SceneNavigator.GoToHomebase();
            StandIn.Step();

            Assert.Equal(new[] { "AdventLaunched", "screen_view" }, Tracked.Select(e => e.name));
            Assert.Equal("MainScene", Tracked[1].parameters["screen_name"]);
            Assert.Equal("HomeInterior_Art", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void UnityServicesStartInProduction_UnityAnalyticsRecordsOnlyWhenTurnedOn()
        {
            Make<InitializeUnityServices>();
            StandIn.Step();
            Assert.Equal((ServicesInitializationState.Initialized, "production"), (UnityServices.State, UnityServices.EnvironmentName));

            Make<Analytics.Analytics>(setup: a => Set(a, "DebugMode", true));
            // In debug mode nothing reaches Unity Analytics, and the tracked event carries
            // debug_mode as 1.
            Assert.Empty(AnalyticsService.Recorded);
            Assert.Equal(1, Tracked.Single().parameters["debug_mode"]);

            // Reset comes before the next Analytics object is made, because a second Analytics
            // object next to an existing one removes itself, as the previous test shows.
            StandIn.Reset();
            Make<Analytics.Analytics>(setup: a => Set(a, "useUnityAnalytics", true));
            // Every event goes to Unity Analytics under the "page_view" name (Analytics.LogUnityAnalyticsEvent).
            Assert.Equal("page_view", AnalyticsService.Recorded.Single().Name);
        }

        [Fact]
        public void ReviewTriggerRaisesTheFlag_TheReviewSceneTakesItOnce()
        {
            // Within one frame the trigger sets InAppReviewFlag to 1. Creating InAppReview then
            // takes the flag and sets it back to 0.
            Make<AppReviewTrigger>();
            StandIn.Step();
            Assert.Equal(1, PlayerPrefs.GetInt(InAppReview.InAppReviewFlag));

            Make<InAppReview>();
            StandIn.Step();
            Assert.Equal(0, PlayerPrefs.GetInt(InAppReview.InAppReviewFlag));
        }
    }
}
