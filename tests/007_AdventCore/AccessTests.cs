/*
 * Exercises the freemium access rules and the scene and event code that depends on them.
 * AccessControl's unlock flags and the device decide which scenes SceneTraversalFreemiumCheck lets
 * through. SceneNavigator and ActivityCalendarItem consult that check before loading, so in the
 * locked cases the active scene stays "Boot" and in the unlocked ones the game scene loads.
 * EventManager is checked for dispatch order and for listener changes made during a dispatch.
 * Logout is checked for clearing the unlock and the stored token and for firing its event.
 */
using System.Collections.Generic;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Core
{
    public class AccessTests : EngineTest
    {
        [Fact]
        public void UnlockFlagsOpenEveryScene_LogoutClearsThemAndTellsListeners()
        {
            // With no unlock and the default device, MainScene is a freemium scene but Day10Game
            // is not.
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.True(AccessControl.SceneTraversalFreemiumCheck("MainScene"));
            Assert.False(AccessControl.SceneTraversalFreemiumCheck("Day10Game"));

            // Recording a purchase is enough to unlock, so the same Day10Game check now passes.
            AccessControl.SetLocalDeviceSuccessfullyPurchased();
            Assert.True(AccessControl.FullCalendarExperienceUnlocked());
            Assert.True(AccessControl.SceneTraversalFreemiumCheck("Day10Game"));

            // The listener keeps whatever Logout dispatches, so the payload's type can be checked
            // after the call.
            object payload = null;
            EventManager.instance.AddEventListener("onLogoutSuccessful", e => payload = e);
            // The token is set first, so reading back an empty string proves Logout removed it
            // rather than it never having been stored.
            PlayerPrefs.SetString("oAuthToken", "token");
            AccessControl.Logout();
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.Equal("", PlayerPrefs.GetString("oAuthToken"));
            Assert.IsType<EventData>(payload);
        }

        [Fact]
        public void DesktopPassesTheFreemiumRule()
        {
            // The first test refuses Day10Game on the default device. Switching to Desktop alone
            // makes it pass, with nothing unlocked.
            Device("Desktop");
            Assert.True(AccessControl.SceneTraversalFreemiumCheck("Day10Game"));
        }

        [Fact]
        public void NavigatorRefusesLockedScenes_RemembersLastSceneAndHub()
        {
            var left = new List<string>();
            // Each onPrenavigation dispatch records the scene active at that moment, which is the
            // scene being left. The refused first request adds nothing, so the list ends with two
            // entries: Boot, then the hub.
            EventManager.instance.AddEventListener("onPrenavigation", e => left.Add(SceneManager.GetActiveScene().name));

            // Without an unlock the request is refused and the active scene stays Boot.
            SceneNavigator.GoToScene("Day10Game");
            StandIn.Step();
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);

            // The hub is reached before the unlock, so that leaving it for a day scene is the move
            // that stores LAST_SCENE_VISIT.
            SceneNavigator.GoToHomebase();
            StandIn.Step();
            AccessControl.SetFullCalendarExperienceUnlock();
            SceneNavigator.GoToScene("Day10Game");
            StandIn.Step();
            Assert.Equal("Day10Game", SceneManager.GetActiveScene().name);
            // Leaving the hub for a day scene saves the hub's name, and GoToLastHub later returns
            // to that name.
            Assert.Equal("HomeInterior_Art", PlayerPrefs.GetString("LAST_SCENE_VISIT"));
            Assert.Equal(new[] { "Boot", "HomeInterior_Art" }, left);

            SceneNavigator.GoToLastHub();
            StandIn.Step();
            Assert.Equal("HomeInterior_Art", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void EventListenersRunInOrderAndMayChangeTheListDuringADispatch()
        {
            var calls = new List<string>();
            // second is declared before it is assigned, so the first listener can remove the very
            // delegate instance registered below.
            System.Action<object> second = null;
            second = e => calls.Add("second");
            EventManager.instance.AddEventListener("x", e => { calls.Add("first"); EventManager.instance.RemoveEventListener("x", second); EventManager.instance.AddEventListener("x", _ => calls.Add("added")); });
            EventManager.instance.AddEventListener("x", second);
            // On the first dispatch, first runs and removes second before second's turn. It also
            // adds a listener that is not called in this same dispatch, so only "first" is
            // recorded.
            EventManager.instance.DispatchEvent("x");
            Assert.Equal(new[] { "first" }, calls);
            // On the second dispatch, first runs again and registers yet another listener that is
            // not called now. Then the listener added during the first dispatch records "added".
            EventManager.instance.DispatchEvent("x");
            Assert.Equal(new[] { "first", "first", "added" }, calls);
        }

        /// <summary>
        /// Builds one calendar cell while it is inactive and activates it only after every private
        /// field is set through Set, so its components start with all their references in place.
        /// The SceneNavigationComponent carries the scene the cell opens.
        /// </summary>
        ActivityCalendarItem Cell(Transform parent, int day, string scene, Sprite locked, Sprite current)
        {
            var go = Child(parent, "Day" + day);
            go.SetActive(false);
            var nav = go.AddComponent<SceneNavigationComponent>();
            nav.sceneToNavigateTo = scene;
            var item = go.AddComponent<ActivityCalendarItem>();
            item.day = day;
            Set(item, "button", go.AddComponent<Button>());
            Set(item, "dayGameObject", Child(go.transform, "day"));
            Set(item, "ornamentGameObject", Child(go.transform, "ornament"));
            Set(item, "glow", Child(go.transform, "glow"));
            Set(item, "ornamentRenderer", Child(go.transform, "img").AddComponent<Image>());
            Set(item, "dayDateTMP", Child(go.transform, "t1").AddComponent<TextMeshProUGUI>());
            Set(item, "ornamentDateTMP", Child(go.transform, "t2").AddComponent<TextMeshProUGUI>());
            Set(item, "lockedOrnament", locked);
            Set(item, "currentDayOrnament", current);
            go.SetActive(true);
            return item;
        }

        [Fact]
        public void ActivityCalendarShowsCellStatesAndNavigatesByTheFreemiumRule()
        {
            // The three cells are yesterday, today and tomorrow. For example, if today is 5, the
            // cells are days 4, 5 and 6. The guard keeps both neighbours inside the calendar.
            int today = DateModel.instance.CurrentCalendarDay;
            if (today < 2 || today >= DateModelConfig.MAX_DAYS) return; // DateModel reads the real clock: cells have these states in December only
            var root = new GameObject("Calendar");
            root.SetActive(false);
            var items = Child(root.transform, "Items");
            Sprite locked = new Sprite { name = "locked" }, current = new Sprite { name = "current" };
            var visited = Cell(items.transform, today - 1, "HomeInterior_Art", locked, current);
            var now = Cell(items.transform, today, "Day" + today + "Game", locked, current);
            var future = Cell(items.transform, today + 1, "MainScene", locked, current);
            // Only the previous day is marked visited, which later shows as that cell's active
            // glow.
            DateModel.instance.visitedActivity(today - 1);
            // The calendar goes on the still-inactive root and gets the Items container before
            // activation, so it finds the cells when it starts.
            var calendar = root.AddComponent<ActivityCalendar>();
            Set(calendar, "activityCalendarItemsGameObject", items);
            root.SetActive(true);
            StandIn.Step();

            // Tomorrow is not clickable and shows the locked ornament. Today shows the current-day
            // ornament, and yesterday's visit lights its glow.
            Assert.False(future.GetComponent<Button>().interactable);
            Assert.Equal(locked, Get<Image>(future, "ornamentRenderer").sprite);
            Assert.Equal(current, Get<Image>(now, "ornamentRenderer").sprite);
            Assert.True(Get<GameObject>(visited, "glow").activeSelf);

            now.NavigateToDay(); // a locked game scene for a free phone user: not marked, not loaded
            StandIn.Step();
            // VisitedActivities is indexed from zero, so [today - 1] is today's cell, not the day
            // marked earlier. On day 5 that is index 4.
            Assert.False(DateModel.instance.VisitedActivities[today - 1]);
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);

            // With the unlock, the same call both marks today visited and loads the cell's own
            // scene.
            AccessControl.SetFullCalendarExperienceUnlock();
            now.NavigateToDay();
            StandIn.Step();
            Assert.True(DateModel.instance.VisitedActivities[today - 1]);
            Assert.Equal("Day" + today + "Game", SceneManager.GetActiveScene().name);
        }
    }
}
