using System;
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>The scavenger hunt: one hidden item a day, progress in sh_found, the found popup, the status modal and the congratulation.</summary>
    public class ScavengerHuntTests : HomebaseTest
    {
        static string Found(params int[] days) => new string(Enumerable.Range(1, DateModelConfig.MAX_DAYS).Select(d => days.Contains(d) ? '1' : '0').ToArray());

        ScavengerPopUp Popup() => Make<ScavengerPopUp>("SH PopUp", p =>
        {
            Set(p, "myText", Child(p.transform, "Text").AddComponent<TextMeshProUGUI>());
            p.myCanvasGroup = p.gameObject.AddComponent<CanvasGroup>();
            p.Checkmark = Child(p.transform, "Checkmark").AddComponent<Animator>();
        });

        /// <summary>The homebase's tracker and one hidden elf per listed day.</summary>
        ScavengerHuntTracker Hunt(params int[] days)
        {
            var music = Make<MusicPlayer>("Music Player", m => m.musicSource = m.gameObject.AddComponent<AudioSource>());
            return Make<ScavengerHuntTracker>("SH Tracker", t => t.Items = days.Select(d => Make<ScavengerHuntFound>("Elf " + d, f =>
            {
                f.hideUntilDay = d;
                f.myTracker = t;
                f.myAnimator = f.gameObject.AddComponent<Animator>();
                f.AnimationPrefix = "Elf";
                f.mySound = Clip("jingle");
            })).ToList());
        }

        [Fact]
        public void FindingTheDaysItemSavesItAndShowsTheFoundPopup()
        {
            Sfx();
            var popup = Popup();
            var tracker = Hunt(1, 12, 25);
            StandIn.Step();
            Assert.Equal(new[] { Today >= 1, Today >= 12, Today >= 25 }, tracker.Items.Select(i => i.gameObject.activeSelf));

            var elf = tracker.Items[1];
            elf.playEE();
            Assert.True(elf.isFound);
            Assert.Equal(Found(12), PlayerPrefs.GetString("sh_found"));
            Assert.Equal(new[] { "Found", "Elf12" }, elf.myAnimator.History);
            Assert.Equal("12<sup>th</sup> December", Get<TextMeshProUGUI>(popup, "myText").text);
            Assert.Equal(new[] { "Transition" }, popup.Checkmark.History);
            Assert.Contains("jingle", StandIn.PlayedAudio);
            StandIn.Seconds(1f);
            Assert.Equal(1f, popup.myCanvasGroup.alpha);
            StandIn.Seconds(4.7f);
            Assert.Equal(0f, popup.myCanvasGroup.alpha);

            elf.playEE(); // found already: nothing more
            Assert.Equal(2, elf.myAnimator.History.Count);
            tracker.Items[0].playEE();
            Assert.Equal(Found(1, 12), PlayerPrefs.GetString("sh_found"));
            Assert.Equal("1<sup>st</sup> December", Get<TextMeshProUGUI>(popup, "myText").text);

            // Next visit: found items show even before their day, unless they disappear once found.
            SceneManager.LoadScene(SceneNavigator.homebaseScene.sceneName);
            StandIn.Step();
            Popup();
            var again = Hunt(1, 12, 25);
            again.Items[0].DisappearWhenFound = true;
            StandIn.Step();
            Assert.True(again.Items[1].isFound && again.Items[1].gameObject.activeSelf);
            Assert.False(again.Items[0].gameObject.activeSelf);
        }

        [Fact]
        public void OnlyDaysOfTheCalendarCountAndEachOnce()
        {
            Popup();
            Hunt();
            StandIn.Step();
            ScavengerHuntTracker.foundItem(-1);
            ScavengerHuntTracker.foundItem(DateModelConfig.MAX_DAYS);
            Assert.False(PlayerPrefs.HasKey("sh_found"));
            ScavengerHuntTracker.foundItem(24);
            ScavengerHuntTracker.foundItem(24);
            Assert.Equal(Found(25), PlayerPrefs.GetString("sh_found"));
        }

        GameObject ModalPrefab(string name) => StandIn.Prefab(name, root =>
        {
            var modal = root.AddComponent<SHModal>();
            modal.titleText = Child(root.transform, "Title").AddComponent<TextMeshProUGUI>();
            modal.titleText.text = "Find the elves";
            modal.exitButton = Child(root.transform, "Exit").AddComponent<Button>();
            modal.aboutButton = Child(root.transform, "About").AddComponent<Button>();
            var grid = Child(root.transform, "Grid");
            modal.itemsContainers = new List<GameObject> { grid };
            for (int d = 1; d <= DateModelConfig.MAX_DAYS; d++)
            {
                var cell = Child(grid.transform, "Day " + d).AddComponent<ScavengerHuntUI>();
                cell.ScavengerDay = d;
                Set(cell, "inactiveContainer", Child(cell.transform, "Inactive"));
                Set(cell, "activeContainer", Child(cell.transform, "Active"));
                var image = Child(cell.transform, "Background").AddComponent<Image>();
                image.material = new Material();
                Set(cell, "inactiveImage", image);
                Set(cell, "inactiveText", Child(cell.transform, "Inactive Text").AddComponent<TextMeshProUGUI>());
                Set(cell, "activeText", Child(cell.transform, "Active Text").AddComponent<TextMeshProUGUI>());
            }
        });

        ScavengerHuntUITracker StatusUI() => Make<ScavengerHuntUITracker>("SH UI", u =>
        {
            u.desktopModal = ModalPrefab("Desktop SH Modal");
            u.mobileModal = ModalPrefab("Mobile SH Modal");
            u.aboutModal = Child(u.transform, "About Modal", false);
            u.overlay = Child(u.transform, "Overlay", false);
            u.dayFinder = Child(u.transform, "Day Finder").AddComponent<InputField>();
        });

        static ScavengerHuntUI Cell(ScavengerHuntUITracker ui, int day)
            => ui.GetComponentsInChildren<ScavengerHuntUI>(true).Single(c => c.ScavengerDay == day);

        [Fact]
        public void StatusModalShowsEachDayFoundToFindOrNotYet()
        {
            PlayerPrefs.SetString("sh_found", Found(1));
            DateModel.instance.visitedActivity(1);
            var ui = StatusUI();
            StandIn.Step();
            var modal = ui.GetComponentInChildren<SHModal>(true);
            Assert.Equal("Mobile SH Modal(Clone)", modal.name); // a phone
            Assert.False(modal.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("sh_modal_shown"));

            ui.showModal();
            Assert.True(modal.gameObject.activeSelf && ui.overlay.activeSelf);
            var day1 = Cell(ui, 1);
            Assert.True(Get<GameObject>(day1, "activeContainer").activeSelf);
            Assert.Equal("1", Get<TextMeshProUGUI>(day1, "activeText").text);
            Assert.Equal(Today >= 2 ? "(find me)" : "2", Get<TextMeshProUGUI>(Cell(ui, 2), "inactiveText").text);
            Assert.Equal(Today >= 25 ? "(find me)" : "25", Get<TextMeshProUGUI>(Cell(ui, 25), "inactiveText").text);
            Assert.False(Get<GameObject>(Cell(ui, 25), "activeContainer").activeSelf);

            modal.aboutButton.onClick.Invoke();
            Assert.False(modal.gameObject.activeSelf);
            Assert.True(ui.aboutModal.activeSelf && ui.overlay.activeSelf);
            ui.showModal();
            Assert.False(ui.aboutModal.activeSelf);
            modal.exitButton.onClick.Invoke();
            Assert.False(modal.gameObject.activeSelf || ui.overlay.activeSelf);

            ui.dayFinder.text = "3"; // the debug field marks a day, 1-based
            ui.FoundItemsOnDay();
            Assert.Equal(Found(1, 3), PlayerPrefs.GetString("sh_found"));
        }

        [Fact]
        public void FindingTheLastItemCongratulatesAndOpensTheModal()
        {
            Device("Desktop");
            Sfx();
            PlayerPrefs.SetString("sh_found", Found(Enumerable.Range(1, 24).ToArray()));
            var victories = 0;
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", _ => victories++);
            var ui = StatusUI();
            Popup();
            var tracker = Hunt(25);
            StandIn.Step();
            var modal = ui.GetComponentInChildren<SHModal>(true);
            Assert.Equal("Desktop SH Modal(Clone)", modal.name);

            tracker.Items[0].playEE();
            Assert.True(ScavengerHuntTracker.getAllFound());
            Assert.Equal(ui.VictoryText, modal.titleText.text);
            Assert.Equal(52f, modal.titleText.fontSize);
            StandIn.Seconds(6f);
            Assert.False(modal.gameObject.activeSelf); // the congratulation plays first
            StandIn.Seconds(0.3f);
            Assert.True(modal.gameObject.activeSelf);
            Assert.True(Get<GameObject>(Cell(ui, 25), "activeContainer").activeSelf);

            // Later visits keep the victory title, and opening the modal replays the victory.
            SceneManager.LoadScene(SceneNavigator.homebaseScene.sceneName);
            StandIn.Step();
            var later = StatusUI();
            StandIn.Step();
            Assert.Equal(ui.VictoryText, later.GetComponentInChildren<SHModal>(true).titleText.text);
            later.showModal();
            Assert.Equal(1, victories);
        }

        [Fact]
        public void PageObjectsFadeWhenTheirDaysPicturesAreAllFound()
        {
            var reveal = Make<SetVisibilityOnPageCompleteDelayed>("Reveal", s => { Set(s, "day", 5); Set(s, "setVisible", true); s.sequenceDelay = 0.5f; });
            var hide = Make<SetVisibilityOnPageCompleteDelayed>("Hide", s => { Set(s, "day", 5); Set(s, "setVisible", false); });
            var group = reveal.GetComponent<CanvasGroup>();
            Assert.Equal(0f, group.alpha);
            Assert.Equal(1f, hide.GetComponent<CanvasGroup>().alpha);

            EventManager.instance.DispatchEvent("ScavengerHunt_OnClickedAllImagesForDay", (4, true)); // another day
            EventManager.instance.DispatchEvent("ScavengerHunt_OnClickedAllImagesForDay", (5, true));
            StandIn.Seconds(1.2f);
            Assert.Equal(0f, group.alpha); // waits the fade plus the delay
            Assert.Equal(0f, hide.GetComponent<CanvasGroup>().alpha);
            StandIn.Seconds(1.4f);
            Assert.Equal(1f, group.alpha);
        }
    }
}
