/*
 * Drives the music player, its UI panel, the volume controller and the SFX player through timed
 * steps, then checks what they play, show and save. The panel and the player are built separately
 * and must find each other. The panel lists the player's clips, and its buttons and toggles change
 * the player's track and modes. Loop, shuffle and volume choices end up in PlayerPrefs. The SFX
 * tests read the clip names logged in StandIn.PlayedAudio to check overlap suppression, one
 * interruptable source per key, and the order in which clip lists are played.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Core
{
    public class AudioTests : EngineTest
    {
        /// <summary>
        /// Makes a mono clip at 1000 samples per second, so the sample count equals the length in
        /// milliseconds. For example, 0.5 s gives 500 samples. This lets the timed steps tell
        /// exactly when a clip has ended.
        /// </summary>
        static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

        [Fact]
        public void MusicPanelListsTracksAndDrivesThePlayer_LoopAndShuffleAreKept()
        {
            var player = Make<MusicPlayer>(setup: p =>
            {
                p.musicSource = p.gameObject.AddComponent<AudioSource>();
                // Three one-second tracks keep the end-of-track checks below within a couple of
                // simulated seconds.
                Set(p, "musicClips", new List<AudioClip> { Clip("Track01", 1f), Clip("Track02", 1f), Clip("Track03", 1f) });
            });
            // The row prefab provides the button, title text and background that the panel fills
            // in for each track.
            var rowPrefab = StandIn.Prefab("Row", go =>
            {
                var row = go.AddComponent<MusicPlayerUITrackButton>();
                row.button = go.AddComponent<Button>();
                row.title = Child(go.transform, "title").AddComponent<TextMeshProUGUI>();
                row.background = go.AddComponent<Image>();
            });
            Sprite selected = new Sprite { name = "selected" }, pause = new Sprite { name = "pause" };
            var panel = Make<MusicPlayerUIElement>(setup: u =>
            {
                u.playButton = Child(u.transform, "play").AddComponent<Button>();
                u.playButton.gameObject.AddComponent<Image>();
                u.prevButton = Child(u.transform, "prev").AddComponent<Button>();
                u.nextButton = Child(u.transform, "next").AddComponent<Button>();
                u.loopToggle = Child(u.transform, "loop").AddComponent<Toggle>();
                u.shuffleToggle = Child(u.transform, "shuffle").AddComponent<Toggle>();
                u.musicTrackListContent = Child(u.transform, "list").AddComponent<RectTransform>();
                u.selectors = new[] { Child(u.transform, "s0"), Child(u.transform, "s1") };
                u.tabs = new[] { Child(u.transform, "t0"), Child(u.transform, "t1") };
                u.musicControls = Child(u.transform, "controls");
                u.trackButtonPrefab = rowPrefab.GetComponent<MusicPlayerUITrackButton>();
                u.selectedSprite = selected;
                u.pauseButtonSprite = pause;
            });
            // Two frames pass before checking, so the rows are built and the first track is
            // already playing.
            StandIn.Frames(2);
            var rows = panel.musicTrackListContent.GetComponentsInChildren<MusicPlayerUITrackButton>(true);
            // The rows show song titles in list order, not the clip names Track01 to Track03.
            Assert.Equal(new[] { "Deck the Halls", "Silent Night", "Jingle Bells" }, rows.Select(r => r.title.text));
            Assert.Equal(selected, rows[0].background.sprite);
            Assert.True(player.musicSource.isPlaying);

            // next moves from index 0 to 1. The two prev presses then go to 0 and wrap past the
            // first track, so musicTrack ends at 2, the last of three.
            panel.nextButton.onClick.Invoke();
            Assert.Equal("Track02", player.musicSource.clip.name);
            panel.prevButton.onClick.Invoke();
            panel.prevButton.onClick.Invoke();
            Assert.Equal(2, player.musicTrack);
            // Clicking a row selects its track, index 1, and moves the selected background to that
            // row.
            rows[1].button.onClick.Invoke();
            Assert.Equal(selected, rows[1].background.sprite);

            panel.playButton.onClick.Invoke(); // pause
            Assert.False(player.musicSource.isPlaying);
            // Two seconds is twice the clip length, so an unpaused clip would have ended by now.
            StandIn.Seconds(2f);
            Assert.Equal(1, player.musicTrack); // a paused track does not move on
            // Pressing play again resumes playback, and while playing the button shows the pause
            // sprite.
            panel.playButton.onClick.Invoke();
            Assert.Equal(pause, panel.playButton.GetComponent<Image>().sprite);

            // Setting isOn fires the toggle's listener, as the saved musicLoop value of 1 shows.
            panel.loopToggle.isOn = true;
            Assert.Equal(1, PlayerPrefs.GetInt("musicLoop"));
            // 1.5 s passes the one-second end with loop on, so the same track restarts. The clip
            // is then about 0.5 s in, so the further 1.1 s after loop is turned off carries it
            // past its end and the player advances to index 2.
            StandIn.Seconds(1.5f);
            Assert.Equal(1, player.musicTrack); // looped
            panel.loopToggle.isOn = false;
            StandIn.Seconds(1.1f);
            Assert.Equal(2, player.musicTrack); // ended: next track

            panel.shuffleToggle.isOn = true;
            Assert.Equal(1, PlayerPrefs.GetInt("musicShuffle"));
            // Selecting the second tab hides the playback controls.
            panel.SelectTab(1);
            Assert.False(panel.musicControls.activeSelf);
        }

        [Fact]
        public void VolumeSlidersSaveVolumesAndShowTheirIcon()
        {
            // The controller reads and sets volumes through the MusicPlayer, and the music slider
            // starts at full volume.
            var player = Make<MusicPlayer>(setup: p => p.musicSource = p.gameObject.AddComponent<AudioSource>());
            Sprite off = new Sprite(), half = new Sprite(), full = new Sprite();
            var volume = Make<VolumeController>(setup: v =>
            {
                Set(v, "musicSlider", Child(v.transform, "music").AddComponent<Slider>());
                Set(v, "sfxSlider", Child(v.transform, "sfx").AddComponent<Slider>());
                Set(v, "musicVolumeIconImage", Child(v.transform, "mi").AddComponent<Image>());
                Set(v, "volumeOffSprite", off);
                Set(v, "volumeHalfSprite", half);
                Set(v, "volumeFullSprite", full);
            });
            StandIn.Step();
            var music = Get<Slider>(volume, "musicSlider");
            Assert.Equal(1f, music.value);
            // 0.3 lies between silent and full, so the icon shows the half sprite. The value is
            // applied to the player and saved under musicVolume.
            music.value = 0.3f;
            Assert.Equal(0.3f, player.GetMusicVolumeNormalized());
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVolume"));
            Assert.Equal(half, Get<Image>(volume, "musicVolumeIconImage").sprite);
            // Clicking the icon mutes the music: the volume becomes 0 and the icon shows the off
            // sprite.
            volume.onMusicSliderIconClicked();
            Assert.Equal(0f, player.GetMusicVolumeNormalized());
            Assert.Equal(off, Get<Image>(volume, "musicVolumeIconImage").sprite);
            // The SFX slider has no icon wired here, and its value reaches the player's SFX
            // volume.
            Get<Slider>(volume, "sfxSlider").value = 0.8f;
            Assert.Equal(0.8f, player.GetSFXVolumeNormalized());
        }

        /// <summary>
        /// Builds an SFXPlayer whose interruptable pool holds one source made from the prefab, so a
        /// second key forces the pool to grow.
        /// </summary>
        SFXPlayer Sfx()
        {
            var source = StandIn.Prefab("Interruptable", go => go.AddComponent<AudioSource>());
            return Make<SFXPlayer>(setup: s =>
            {
                Set(s, "sfxSource", s.gameObject.AddComponent<AudioSource>());
                Set(s, "interruptableSFXPrefab", source);
                Set(s, "interruptableSFXPoolSize", 1);
            });
        }

        [Fact]
        public void SfxPlayerPlaysOneShotsAndReusesAnInterruptableSourcePerKey()
        {
            var sfx = Sfx();
            var pop = Clip("pop", 0.5f);
            sfx.PlayOneShot(pop);
            sfx.PlayOneShotOverlap(pop, false); // still playing: not repeated
            // 0.6 s outlasts the 0.5 s clip, so the next overlap call is allowed and the log holds
            // two pops, not three.
            StandIn.Seconds(0.6f);
            sfx.PlayOneShotOverlap(pop, false);
            Assert.Equal(new[] { "pop", "pop" }, StandIn.PlayedAudio);

            // Both calls on the key voice use one source, so b replaces a on it.
            sfx.PlaySFXInterruptable(Clip("a", 1f), "voice");
            sfx.PlaySFXInterruptable(Clip("b", 1f), "voice");
            sfx.PlaySFXInterruptable(Clip("c", 1f), "other"); // the pool is empty: one more source is made
            // The player's own sfxSource is excluded, leaving only the interruptable sources: two
            // of them, one per key, playing b and c.
            var sources = sfx.GetComponentsInChildren<AudioSource>().Where(a => a.gameObject != sfx.gameObject).ToArray();
            Assert.Equal(2, sources.Length);
            Assert.Equal(new[] { "b", "c" }, sources.Select(a => a.clip.name).OrderBy(n => n));
            Assert.Equal(2, sources.Count(a => a.isPlaying));
        }

        [Fact]
        public void SfxListsPlayInOrderOrShuffledWithoutARepeatAcrossPasses()
        {
            var sfx = Sfx();
            var clips = new List<AudioClip> { Clip("0", 0.01f), Clip("1", 0.01f), Clip("2", 0.01f) };
            // InOrder walks the list and wraps, so four calls on three clips play 0, 1, 2, 0.
            for (int i = 0; i < 4; i++) sfx.PlayOneShot(clips, SFXPlayer.SelectMode.InOrder);
            Assert.Equal(new[] { "0", "1", "2", "0" }, StandIn.PlayedAudio);

            var shuffled = new List<AudioClip> { Clip("x", 0.01f), Clip("y", 0.01f), Clip("z", 0.01f) };
            // The log is cleared so the shuffle checks start at index 0.
            StandIn.PlayedAudio.Clear();
            // Thirty shuffled plays form ten passes of three. Each pass must contain every clip
            // once, and no clip may play twice in a row, even where one pass ends and the next
            // begins.
            for (int i = 0; i < 30; i++) sfx.PlayOneShot(shuffled, SFXPlayer.SelectMode.Shuffle);
            for (int pass = 0; pass < 10; pass++)
                Assert.Equal(3, StandIn.PlayedAudio.Skip(pass * 3).Take(3).Distinct().Count());
            for (int i = 1; i < 30; i++) Assert.NotEqual(StandIn.PlayedAudio[i - 1], StandIn.PlayedAudio[i]);
        }
    }
}
