/*
 * Plays a one-suit Spider game to a win in two taps and checks what the win sets off. Each test
 * first creates the scene objects it needs with Make, then builds the game and seeds a position
 * that two taps finish. The first test reads the stats, the particles, the result popup, the
 * stored bests and the level_end analytics event. The second checks that the victory screen's
 * canvas group fades in.
 */
using System.Collections.Generic;
using System.Linq;
using SolitaireEngine;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Solitaire
{
    public class VictoryAndStatsTests : SolitaireTest
    {
        [Fact]
        public void WinningSpiderShowsTheResultPlaysTheParticlesSavesBestTimeMovesAndTheWinAndReportsIt()
        {
            // Created so that the win's level_end event can be read back from
            // GoogleAnalytics.Instance.Events at the end of the test.
            Make<Analytics.Analytics>();
            var particles = new GameObject("Sparks").AddComponent<ParticleSystem>();
            Make<games_particleSequencer>("Particles", p => p.ParticlesToPlay = new List<ParticleSystem> { particles });
            Make<VictoryAnimationController>("Victory");
            var s = SpiderTests.Spider(0);
            SpiderTests.Position(s, 7, "KS,QS,JS,TS,9S,8S,7S,6S,5S,4S,3S", "2S", "AS");
            var t = s.game.FindStacks<Tableau>();

            // After the first tap the game counts as played but not won, and the particles are
            // still idle. The later checks therefore show that these changes come from the win
            // itself.
            Tap(s, t[1]);
            var stats = s.GetComponent<StatsComponent>();
            Assert.Equal((1, 0, false), (stats.GetGamesPlayed("spider1"), stats.GetGamesWon("spider1"), particles.isPlaying));
            Tap(s, t[2]);
            Assert.True(s.game.IsWon());
            Assert.Equal((1, 1, true), (stats.GetGamesPlayed("spider1"), stats.GetGamesWon("spider1"), particles.isPlaying));
            Assert.True(s.gameResultPopup.activeSelf);
            // The best move count is stored as a float under a Spider0-prefixed key, so it is read
            // with GetFloat. The best time is checked only for presence, because its value depends
            // on elapsed time.
            Assert.Equal(s.game.Moves, PlayerPrefs.GetFloat("Spider0_BestMoveCount"));
            Assert.True(PlayerPrefs.HasKey("Spider0_BestTime"));
            var won = DreamTeamMobile.GoogleAnalytics.Instance.Events.Single(e => e.name == "level_end");
            Assert.Equal(("Spider Solitaire", 1, "One Suit"), (won.parameters["level_name"], won.parameters["success"], won.parameters["game_mode"]));
            NoErrors();
        }

        [Fact]
        public void AWinFadesTheVictoryScreenIn()
        {
            // The screen starts inactive, so the activeSelf check below shows that the win turned
            // it on.
            var screen = Child(null, "Victory Screen", false).AddComponent<CanvasGroup>();
            Make<VictoryAnimationController>("Victory", v => { v.cg = screen; v.fadeDuration = 0.5f; });
            var s = SpiderTests.Spider(0);
            SpiderTests.Position(s, 7, "KS,QS,JS,TS,9S,8S,7S,6S,5S,4S,3S", "2S", "AS");
            var t = s.game.FindStacks<Tableau>();

            Tap(s, t[1]);
            Tap(s, t[2]);
            Assert.True(s.game.IsWon());
            Assert.True(screen.gameObject.activeSelf);
            // One second is twice the 0.5 fadeDuration, so the fade has finished and alpha has
            // reached 1.
            StandIn.Seconds(1f);
            Assert.Equal(1f, screen.alpha);
        }
    }
}
