/*
 * Exercises the scavenger hunt through the homebase tracker, the hidden items, the found pop-up
 * and the status modal. Progress is kept in the sh_found PlayerPrefs string, which holds one
 * character per day. Found builds that string, and Hunt and Popup build the homebase objects.
 * StatusUI builds the tracker that instantiates a desktop or a mobile modal prefab, whose day
 * cells ModalPrefab lays out. Tests call NextVisit to check what survives through PlayerPrefs, and
 * compare visibility that depends on the date with Today.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>The scavenger hunt: the day's hidden item, progress in sh_found, the status modal and the congratulation.</summary>
    public class ScavengerHuntTests : HomebaseTest
    {
        /// <summary>
        /// Gives MAX_DAYS characters, '1' for each listed day and '0' otherwise; Found(12) is
        /// eleven '0's, a '1', then '0's to the end.
        /// </summary>
        static string Found(params int[] days) => new string(Enumerable.Range(1, DateModelConfig.MAX_DAYS).Select(d => days.Contains(d) ? '1' : '0').ToArray());

        static ScavengerPopUp Popup() => Make<ScavengerPopUp>("SH PopUp", p =>
        {
            Set(p, "myText", Child(p.transform, "Text").AddComponent<TextMeshProUGUI>());
            p.myCanvasGroup = p.gameObject.AddComponent<CanvasGroup>();
            p.Checkmark = Child(p.transform, "Checkmark").AddComponent<Animator>();
        });

        /// <summary>The homebase's tracker and one hidden elf per listed day.</summary>
        static ScavengerHuntTracker Hunt(params int[] days)
        {
            Make<MusicPlayer>("Music Player", m => m.musicSource = m.gameObject.AddComponent<AudioSource>());
            // Each elf is gated on its day and points back to the tracker; its animation is the
            // prefix plus the day, such as "Elf12".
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
            // An item stays hidden until its day has come.
            Assert.Equal(new[] { Today >= 1, Today >= 12, Today >= 25 }, tracker.Items.Select(i => i.gameObject.activeSelf));

            var elf = tracker.Items[1];
            // Finding day 12's elf records it in sh_found, plays "Found" then "Elf12", writes the
            // ordinal date in the pop-up and plays the checkmark transition and the jingle.
            elf.playEE();
            Assert.Equal(Found(12), PlayerPrefs.GetString("sh_found"));
            Assert.Equal(new[] { "Found", "Elf12" }, elf.myAnimator.History);
            Assert.Equal("12<sup>th</sup> December", Get<TextMeshProUGUI>(popup, "myText").text);
            Assert.Equal(new[] { "Transition" }, popup.Checkmark.History);
            Assert.Contains("jingle", StandIn.PlayedAudio);
            StandIn.Seconds(1f);
            // The pop-up is fully shown after 1 s and has faded to 0 by 5.7 s.
            Assert.Equal(1f, popup.myCanvasGroup.alpha);
            StandIn.Seconds(4.7f);
            Assert.Equal(0f, popup.myCanvasGroup.alpha);
            elf.playEE(); // found already: nothing more
            Assert.Equal(2, elf.myAnimator.History.Count);

            // Next visit: a found item shows even before its day.
            NextVisit();
            Popup();
            // On the next visit the found state comes from sh_found, so the elf is shown whatever
            // Today is.
            elf = Hunt(12).Items[0];
            StandIn.Step();
            Assert.True(elf.isFound && elf.gameObject.activeSelf);
        }

        static GameObject ModalPrefab(string name) => StandIn.Prefab(name, root =>
        {
            var modal = root.AddComponent<SHModal>();
            modal.titleText = Child(root.transform, "Title").AddComponent<TextMeshProUGUI>();
            modal.exitButton = Child(root.transform, "Exit").AddComponent<Button>();
            modal.aboutButton = Child(root.transform, "About").AddComponent<Button>();
            modal.itemsContainers = new List<GameObject> { Child(root.transform, "Grid") };
            // One cell per day, each with inactive and active containers, a background image and
            // two texts; the tests read them back through Cell by field name.
            for (int d = 1; d <= DateModelConfig.MAX_DAYS; d++)
            {
                var cell = Child(modal.itemsContainers[0].transform, "Day " + d).AddComponent<ScavengerHuntUI>();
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

        static ScavengerHuntUITracker StatusUI() => Make<ScavengerHuntUITracker>("SH UI", u =>
        {
            u.desktopModal = ModalPrefab("Desktop SH Modal");
            u.mobileModal = ModalPrefab("Mobile SH Modal");
            u.aboutModal = Child(u.transform, "About Modal", false);
            u.overlay = Child(u.transform, "Overlay", false);
        });

        /// <summary>
        /// Finds the single cell for that day, inactive ones included, and reads one of its
        /// non-public fields.
        /// </summary>
        static T Cell<T>(ScavengerHuntUITracker ui, int day, string part)
            => Get<T>(ui.GetComponentsInChildren<ScavengerHuntUI>(true).Single(c => c.ScavengerDay == day), part);

        [Fact]
        public void StatusModalShowsEachDayFoundToFindOrNotYet()
        {
            // Day 1 is found and visited before the tracker starts; Start instantiates the modal
            // hidden and sets sh_modal_shown to 1.
            PlayerPrefs.SetString("sh_found", Found(1));
            DateModel.instance.visitedActivity(1);
            var ui = StatusUI();
            StandIn.Step();
            var modal = ui.GetComponentInChildren<SHModal>(true);
            // With no Device call the phone layout applies, so the mobile prefab is used.
            Assert.Equal("Mobile SH Modal(Clone)", modal.name); // a phone
            Assert.False(modal.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("sh_modal_shown"));

            ui.showModal();
            Assert.True(modal.gameObject.activeSelf && ui.overlay.activeSelf);
            Assert.True(Cell<GameObject>(ui, 1, "activeContainer").activeSelf);
            Assert.Equal("1", Cell<TextMeshProUGUI>(ui, 1, "activeText").text);
            // A day that has come but isn't found reads "(find me)"; a day still to come shows its
            // number.
            Assert.Equal(Today >= 2 ? "(find me)" : "2", Cell<TextMeshProUGUI>(ui, 2, "inactiveText").text);
            Assert.Equal(Today >= 25 ? "(find me)" : "25", Cell<TextMeshProUGUI>(ui, 25, "inactiveText").text);
            // About swaps the modal for the about panel; Exit then closes the modal, the overlay
            // and the about panel together.
            modal.aboutButton.onClick.Invoke();
            Assert.True(!modal.gameObject.activeSelf && ui.aboutModal.activeSelf);
            ui.showModal();
            modal.exitButton.onClick.Invoke();
            Assert.False(modal.gameObject.activeSelf || ui.overlay.activeSelf || ui.aboutModal.activeSelf);
        }

        [Fact]
        public void FindingTheLastItemCongratulatesAndOpensTheModal()
        {
            Device("Desktop");
            Sfx();
            // With days 1 to 24 found, day 25 is the last item.
            PlayerPrefs.SetString("sh_found", Found(Enumerable.Range(1, 24).ToArray()));
            var victories = 0;
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", _ => victories++);
            var ui = StatusUI();
            Popup();
            var tracker = Hunt(25);
            StandIn.Step();
            var modal = ui.GetComponentInChildren<SHModal>(true);
            Assert.Equal("Desktop SH Modal(Clone)", modal.name);

            // Finding the last item sets the victory title at once; the modal stays hidden for the
            // congratulation and opens between 6 s and 6.3 s.
            tracker.Items[0].playEE();
            Assert.Equal(ui.VictoryText, modal.titleText.text);
            StandIn.Seconds(6f);
            Assert.False(modal.gameObject.activeSelf); // the congratulation plays first
            StandIn.Seconds(0.3f);
            Assert.True(modal.gameObject.activeSelf);
            Assert.True(Cell<GameObject>(ui, 25, "activeContainer").activeSelf);

            // Later visits keep the victory title, and opening the modal replays the victory.
            NextVisit();
            ui = StatusUI();
            StandIn.Step();
            Assert.Equal(ui.VictoryText, ui.GetComponentInChildren<SHModal>(true).titleText.text);
            // By the time showModal runs on this later visit, exactly one
            // VictoryAnimationTriggered event has been counted.
            ui.showModal();
            Assert.Equal(1, victories);
        }
    }
}
