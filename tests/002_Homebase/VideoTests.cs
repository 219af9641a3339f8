/*
 * Drives the video scene end to end. Films builds two-entry film data, where index 0 is the first
 * film and index 1 the cottage film. Scene assembles the media player, helper canvas and
 * VideoScene around that data. The first test picks a film with VideoScene.PrepareVideoScene
 * before calling Scene, so the opened link, subtitles, click-to-start look and return scene all
 * come from entry 1. The streaming option it switches to is saved in PlayerPrefs and read again by
 * a second build with no pick. The second test seeks a ProgressBar and checks that its
 * SRTSubtitlePlayer follows.
 */
using System.Collections.Generic;
using Advent.Core;
using RenderHeads.Media.AVProVideo;
using SubtitltesTool;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>The video scene: the chosen film opens in the saved streaming option with its subtitles, plays, and returns to its hub.</summary>
    public class VideoTests : HomebaseTest
    {
        /// <summary>
        /// Every list is indexed by film, so all lists hold the same count. Entry 1 carries the
        /// values the first test checks: a two-line prompt, a visible glow and Homebase as return
        /// scene.
        /// </summary>
        static VideoSceneData Films()
        {
            var data = ScriptableObject.CreateInstance<VideoSceneData>();
            List<T> Two<T>(T a, T b) => new List<T> { a, b };
            data.HLSLinks = Two("https://video.example/advent/stream.m3u8", "https://video.example/cottage/stream.m3u8");
            data.MP4Links = Two("https://video.example/advent/film.mp4", "https://video.example/cottage/film.mp4");
            data.WebMLinks = Two("", "");
            data.SRTLinks = Two("https://video.example/advent/en.srt", "https://video.example/cottage/en.srt");
            data.ReturnScenes = Two("MainScene", "Homebase");
            data.ClickToStartPos = Two(Vector3.zero, new Vector3(100, 50, 0));
            data.ClickToStartOnTwoLines = Two(false, true);
            data.ClickToStartOnThreeLines = Two(false, false);
            // The chained assignment gives both fields the same list object.
            data.ClickToStartColor = data.ClickToStartGlowTint = Two(Color.white, Color.red);
            data.ClickToStartGlowBG = Two(false, true);
            data.ClickToStartGlowSize = Two(Vector2.zero, new Vector2(400, 200));
            data.BackgroundColor = Two(Color.black, Color.blue);
            return data;
        }

        static RectTransform Rect(Transform parent, string name, Vector2 size)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = size;
            return rt;
        }

        /// <summary>
        /// Builds a fresh player, canvas and VideoScene on each call, so the first test can build
        /// the scene twice and check what the second build opens on its own.
        /// </summary>
        static VideoScene Scene(VideoSceneData data)
        {
            // This three-second duration is why the first test waits 3.1 seconds to see the film
            // finish.
            var player = Make<MediaPlayer>("Media Player", p => p.standInDurationSeconds = 3f);
            var canvas = Make<AVProHelperCanvas>("AVPro Helper", c =>
            {
                c._mediaPlayer = player;
                c.helperCanvas = Rect(c.transform, "Helper Canvas", new Vector2(1920, 1080)).gameObject;
                c.safeRect = Rect(c.transform, "Safe Area", new Vector2(1920, 1080));
                c.GlobalUI = Child(c.transform, "Global UI");
                c.PreparingVideo = Child(c.transform, "Preparing");
                // Created inactive, so its later activeSelf shows that the load finished, not just
                // the build.
                c.VideoLoaded = Child(c.transform, "Loaded", false);
                c.SubtitleBG = Child(c.transform, "Subtitle BG");
                c.SubtitleText = Child(c.transform, "Subtitle Text");
                c.ClickToStartPosGroup = Rect(c.transform, "Click To Start", new Vector2(200, 100));
                c.ClickToStartText = Child(c.ClickToStartPosGroup, "Text").AddComponent<TextMeshProUGUI>();
                c.ClickToStartText.text = "Click to start";
                c.ClickToStartGlow = Rect(c.ClickToStartPosGroup, "Glow", new Vector2(300, 150)).gameObject;
                // Starts hidden, so finding it active later proves the chosen film's glow flag
                // switched it on.
                c.ClickToStartGlow.SetActive(false);
                c.ClickToStartGlowImage = c.ClickToStartGlow.AddComponent<Image>();
                c.mainCamera = Child(c.transform, "Main Camera").AddComponent<Camera>();
                c.HLS_Check = Child(c.transform, "HLS").AddComponent<Text>();
                c.MP4_Check = Child(c.transform, "MP4").AddComponent<Text>();
                c.WebM_Check = Child(c.transform, "WebM").AddComponent<Text>();
            });
            return Make<VideoScene>("Video Scene", v =>
            {
                v.returnButton = Child(v.transform, "Return").AddComponent<Button>();
                v.aVProHelperCanvas = canvas;
                v.sceneData = data;
            });
        }

        [Fact]
        public void ChosenVideoOpensWithSubtitlesPlaysAndReturnsToItsHub()
        {
            var music = Make<MusicPlayer>("Music Player", m => m.musicSource = m.gameObject.AddComponent<AudioSource>());
            music.musicSource.volume = 1f;
            var data = Films();
            // Runs before Scene so the chosen index is in place when the scene opens its film.
            VideoScene.PrepareVideoScene(1); // the cottage film, chosen in the homebase
            var scene = Scene(data);
            var c = scene.aVProHelperCanvas;
            var player = c._mediaPlayer;
            // With no saved streaming option, the MP4 link of film 1 is the only path opened, and
            // nothing plays until the viewer clicks.
            Assert.Equal(new[] { data.MP4Links[1] }, player.OpenedPaths);
            Assert.False(player.IsPlaying);
            Assert.Equal(data.SRTLinks[1], player.SubtitlesPath);
            Assert.True(c.MP4_Check.enabled && !c.HLS_Check.enabled);
            // Film 1 has ClickToStartOnTwoLines set, so the space after the first word becomes a
            // line break.
            Assert.Equal("Click\nto start", c.ClickToStartText.text);
            Assert.True(c.ClickToStartGlow.activeSelf);
            Assert.False(c.SubtitleText.activeSelf);

            // One StandIn step completes the load, and the loaded panel replaces the preparing
            // one.
            StandIn.Step();
            Assert.True(c.VideoLoaded.activeSelf && !c.PreparingVideo.activeSelf);

            c.ToggleSubtitles();
            Assert.True(c.SubtitleBG.activeSelf && c.SubtitleText.activeSelf);
            // Switching to HLS opens a second path and shows the preparing panel again. It also
            // stores HLS under VideoPreferredStreamingOption, which the second build below reads.
            c.ChangeStreamingOption("HLS");
            Assert.Equal(data.HLSLinks[1], player.OpenedPaths[1]);
            Assert.Equal("HLS", PlayerPrefs.GetString("VideoPreferredStreamingOption"));
            Assert.True(c.PreparingVideo.activeSelf && c.HLS_Check.enabled);
            c.ChangeStreamingOption("HLS"); // already showing it: not reopened
            Assert.Equal(2, player.OpenedPaths.Count);
            StandIn.Step();

            // Playback hides the global controls, while the subtitles switched on above stay
            // visible.
            c.forceVideoPlayerPlay();
            Assert.False(c.GlobalUI.activeSelf);
            Assert.True(c.SubtitleText.activeSelf);
            StandIn.Seconds(3.1f);
            Assert.True(c.GlobalUI.activeSelf); // finished: the controls come back
            Assert.Equal(0f, music.musicSource.volume); // the music made way for the film

            // Film 1 returns to Homebase, which must match the navigator's homebase scene name.
            scene.returnButton.onClick.Invoke();
            StandIn.Step();
            Assert.Equal(SceneNavigator.homebaseScene.sceneName, SceneManager.GetActiveScene().name);
            // The music is back at full volume only after 1.1 more seconds, not at the scene
            // change.
            StandIn.Seconds(1.1f);
            Assert.Equal(1f, music.musicSource.volume);

            // Opened again with no choice: the first film, in the saved option, back to the main scene.
            var again = Scene(data);
            // No film was picked this time, so entry 0 is used. The HLS option saved above
            // replaces the MP4 default.
            Assert.Equal(new[] { data.HLSLinks[0] }, again.aVProHelperCanvas._mediaPlayer.OpenedPaths);
            again.returnButton.onClick.Invoke();
            StandIn.Step();
            Assert.Equal(SceneNavigator.mainScene.sceneName, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SeekingOnTheProgressBarKeepsTheSubtitlesInStep()
        {
            // Cue 1 runs from 1 s to 4 s. Cue 2 runs from 89.5 s to 92 s and spans two lines with
            // CRLF endings.
            const string srt = "1\r\n00:00:01,000 --> 00:00:04,000\r\nWelcome to the cottage\r\n\r\n2\r\n00:01:29,500 --> 00:01:32,000\r\nHalf way\r\nthere\r\n";
            var subtitles = Make<SRTSubtitlePlayer>("Subtitles", s =>
            {
                Set(s, "srtFile", new TextAsset(srt));
                Set(s, "subtitleText", s.gameObject.AddComponent<Text>());
            });
            var bar = Make<ProgressBar>("Progress", p =>
            {
                p.vp = p.gameObject.AddComponent<VideoPlayer>();
                p.vp.frameCount = 1200;
                p.vp.length = 120;
                p.progress = new GameObject("Fill", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                p.progress.rectTransform.sizeDelta = new Vector2(1000, 20);
                // The fill is 1000 wide and centred at x 500, so it spans screen x 0 to 1000.
                p.progress.rectTransform.position = new Vector3(500, 100, 0);
                p.SRTPlayer = subtitles;
            });
            var text = subtitles.GetComponent<Text>();
            // At 2 s cue 1 is showing. 2.1 s later, at 4.1 s, it has ended.
            StandIn.Seconds(2f);
            Assert.Equal("Welcome to the cottage", text.text);
            StandIn.Seconds(2.1f);
            Assert.Equal("", text.text);

            // Worked example: x 750 lies 750 of 1000 across the fill, a fraction of 0.75. That
            // gives frame 0.75 × 1200 = 900 and time 0.75 × 120 = 90 s, inside cue 2.
            bar.OnPointerDown(new PointerEventData(null) { position = new Vector2(750, 100) });
            StandIn.Step();
            Assert.Equal(900, bar.vp.frame);
            Assert.Equal(0.75f, bar.progress.fillAmount);
            // The cue's CRLF break is expected back as a plain newline.
            Assert.Equal("Half way\nthere", text.text);
            // 90 + 2.1 = 92.1 s, which is past the 92 s end of cue 2.
            StandIn.Seconds(2.1f);
            Assert.Equal("", text.text);
        }
    }
}
