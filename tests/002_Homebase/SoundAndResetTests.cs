/*
 * Checks the sound helpers against the SFX player and StandIn's record of played clips, and the
 * settings' reset flow against DateModel. One-shot clips are read from PlayedAudio. Interruptable
 * clips are read from the SFX player's child audio sources that are still playing.
 */
using System.Linq;
using Advent.Core;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>The sound helpers buttons and games call, and the settings' reset calendar button.</summary>
    public class SoundAndResetTests : HomebaseTest
    {
        [Fact]
        public void SoundHelpersPlayTheirClipsAndInterruptableOnesRestartPerKey()
        {
            var sfx = Sfx();
            Make<MusicPlayer>("Music Player", m => m.musicSource = m.gameObject.AddComponent<AudioSource>());
            var bell = Make<PlayMySound>("Bell", p => p.mySound = Clip("bell"));
            var silent = Make<PlayMySound>("Silent");
            var door = Make<PlayMySoundInterruptableHB>("Door", p => { p.mySound = Clip("creak"); p.key = "door"; });
            var effects = Make<SoundEffectsComponent>("SoundEffects", s =>
            {
                Set(s, "source", s.gameObject.AddComponent<AudioSource>());
                Set(s, "clips", new[] { Clip("click"), Clip("deal"), Clip("move"), Clip("shuffle"), Clip("win"), Clip("loss") });
                Set(s, "moveCardClips", new[] { Clip("move1"), Clip("move2") });
            });
            // The click sent before Start is not recorded; only the later click appears.
            SoundEffectsComponent.PlayEffect(SoundEffect.Click); // before Start: dropped
            StandIn.Step();

            bell.playSound();
            // A helper with no clip adds nothing to the record.
            silent.playSound();
            SoundEffectsComponent.PlayEffect(SoundEffect.Click);
            // MoveCard cycles through the move clips in order and wraps: move1, move2, move1.
            for (int i = 0; i < 3; i++) SoundEffectsComponent.PlayEffect(SoundEffect.MoveCard);
            Assert.Equal(new[] { "bell", "click", "move1", "move2", "move1" }, StandIn.PlayedAudio);

            door.playSound();
            door.playSound();
            SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.Win);
            // Interruptable clips play on the SFX player's child sources, not on its own source; a
            // repeated key restarts its clip rather than adding a second one, so one creak and one
            // win remain.
            var playing = sfx.GetComponentsInChildren<AudioSource>().Where(a => a.gameObject != sfx.gameObject && a.isPlaying).Select(a => a.clip.name).OrderBy(n => n);
            Assert.Equal(new[] { "creak", "win" }, playing); // the second creak restarted the first
        }

        [Fact]
        public void ResetCalendarButtonInTheSettingsMenuClearsVisitedDaysAndOpenedPresents()
        {
            Make<SettingsManager>("SettingsManager", m =>
            {
                m.overlay = Child(m.transform, "Overlay");
                m.mobileSettingsMenu = StandIn.Prefab("Mobile Settings", go => Child(go.transform, "Reset Calendar").AddComponent<ResetFlowButton>());
            });
            DateModel.instance.visitedActivity(1);
            DateModel.instance.visitedActivity(3);
            DateModel.instance.openedPresent(25);
            NextVisit();

            // The reset button from the mobile settings menu is found even if inactive; clicking
            // it clears days 1 and 3 and leaves present 25 unopened.
            Object.FindObjectOfType<ResetFlowButton>(true).onResetCalendarClicked();
            Assert.DoesNotContain(true, DateModel.instance.VisitedActivities);
            Assert.False(DateModel.instance.HasPresentBeenOpened(25));
        }
    }
}
