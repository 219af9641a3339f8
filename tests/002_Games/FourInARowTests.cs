/*
 * Drives a Four in a Row game manager in a scene assembled in code. Build creates a camera, seven
 * column colliders, prefabs, menus and texts, attaches them to the manager by field name, then
 * steps the scene once. A move is made by moving the mouse to a column's world position and
 * pressing the left button for one step. Drop first waits on the manager's animation, AI and turn
 * flags, so player and CPU moves interleave correctly. The tests then read the turn text, the
 * board's winning pieces, the PlayerPrefs counters and the "VictoryAnimationTriggered" events
 * gathered in victories.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using TMPro;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Games
{
    /// <summary>The Four in a Row scene: camera, seven column colliders, checker prefabs, menus and texts; columns clicked with the mouse.</summary>
    public class FourInARowTests : GamesTest
    {
        FIARGameManager Game;
        Camera Cam;
        /// <summary>
        /// Receives one "won" entry for each "VictoryAnimationTriggered" event, through the
        /// listener that Build registers.
        /// </summary>
        readonly List<string> victories = new List<string>();
        GameObject MainMenu, VictoryCPU, VictoryHuman;
        TMP_Text Turn, Headline, StatsText;

        /// <summary>
        /// With seenOnboarding true, the first-run flag is saved under the key the manager is
        /// given. With false, the flag stays unset and the main menu stays closed until onboarding
        /// is closed.
        /// </summary>
        void Build(bool seenOnboarding = true)
        {
            if (seenOnboarding) PlayerPrefs.SetInt("FIAR_Onboarded", 1);
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", e => victories.Add("won"));
            Cam = Make<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
            GameObject Checker(string name) => StandIn.Prefab(name, g =>
            {
                g.AddComponent<SpriteRenderer>();
                g.AddComponent<FIARChecker>().VictoryAnimator = g.AddComponent<Animator>();
            });
            // Column i sits at x = i - 3, so columns 0 to 6 span -3 to 3 around the camera. Each
            // collider is 1 wide and 7 tall. Checkers spawn at y 4.5 and target the bottom at y
            // -3.5.
            var columns = Enumerable.Range(0, 7).Select(i => Make<FIARColumn>("Column" + i, c =>
            {
                c.tag = "Player";
                c.transform.position = new Vector3(i - 3, 0, 0);
                c.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 7);
                // The manager's columns are numbered from 1, while the tests use indices from 0.
                c.col = i + 1;
                c.spawnLocation = new Vector3(i - 3, 4.5f, 0);
                c.targetlocation = new Vector3(i - 3, -3.5f, 0);
            })).ToList();
            MainMenu = UIObject("MainMenu", null);
            VictoryCPU = UIObject("VictoryCPU", null, typeof(CanvasGroup));
            VictoryHuman = UIObject("VictoryHuman", null, typeof(CanvasGroup));
            Turn = Text("Turn"); Headline = Text("Headline"); StatsText = Text("Stats");
            Game = Make<FIARGameManager>(setup: g =>
            {
                g.CheckerSize = 1;
                g.CheckerStorage = new GameObject("Checkers");
                g.ColumnColliders = columns;
                // A short AI delay keeps each CPU answer well inside the Until waits.
                g.AIDelayBeforeMove = 0.1f;
                g.PlayerPrefsFirstRunFlag = "FIAR_Onboarded";
                Set(g, "RedChecker", Checker("Red"));
                Set(g, "GreenChecker", Checker("Green"));
                Set(g, "turnMessage", Turn);
                Set(g, "VictoryText1p", Text("Text1")); Set(g, "VictoryText2p", Text("Text2"));
                Set(g, "VictoryHeadline1p", Headline); Set(g, "VictoryHeadline2p", Text("Headline2"));
                Set(g, "Stats", StatsText);
                Set(g, "GameStartFlow", UIObject("StartFlow"));
                Set(g, "MainMenu", MainMenu);
                Set(g, "PlayerVSCPUMenu", UIObject("VsCPU"));
                Set(g, "VictoryUICPU", VictoryCPU);
                Set(g, "VictoryUIHuman", VictoryHuman);
                Set(g, "BackIngame", UIObject("BackIngame"));
                Set(g, "BackMainMenu", UIObject("BackMainMenu"));
                Set(g, "ContextualOnboardingButtonRule", Make<ContextualOnboardingButtonRule>());
            });
            // Advances the scene one step before any test starts a game.
            StandIn.Step();
        }

        /// <summary>
        /// True while the manager's isAnimating or isAIThinking flag is set.
        /// </summary>
        bool Busy => Get<bool>(Game, "isAnimating") || Get<bool>(Game, "isAIThinking");
        bool PlayersTurn => Get<bool>(Game, "isPlayer");
        GameObject Hint => Get<GameObject>(Game, "HintChecker");

        /// <summary>Waits until the board takes input (the AI has answered), then clicks the column.</summary>
        void Drop(int column)
        {
            // Waits until the board is idle and the game is over, or there is no CPU, or it is the
            // player's turn. Until returning false fails the test.
            Assert.True(StandIn.Until(() => !Busy && (Game.hasGameFinished || !Game.CPUOpponent || PlayersTurn)));
            Click(column);
        }

        void Click(int column)
        {
            // Projects the column centre (x = column - 3) to screen space so that the click lands
            // on that column's collider.
            Input.mousePosition = Cam.WorldToScreenPoint(new Vector3(column - 3, 0, 0));
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            Input.SetKey(KeyCode.Mouse0, false);
        }

        void Play(params int[] columns)
        {
            foreach (int c in columns) Drop(c);
            // After the last drop, the wait for animations to finish means the assertions see the
            // settled state.
            Assert.True(StandIn.Until(() => !Busy));
        }

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a key that was never saved, so unused counters read 0.
        /// </summary>
        int Stat(string key) => PlayerPrefs.GetInt(key);

        /// <summary>
        /// Red moves first. Pairs are row,column with row 0 at the bottom. In the rising diagonal,
        /// Red drops in 0, 1, 2, 2, 3, 3 and lands on rows 0, 1, 1, 2, 2, 3, which completes 0,0
        /// 1,1 2,2 3,3.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0, 0, 1, 1, 2, 2, 3 }, "Red", "0,0 0,1 0,2 0,3")]                    // along a row
        [InlineData(new[] { 0, 1, 0, 1, 0, 1, 0 }, "Red", "0,0 1,0 2,0 3,0")]                    // up a column
        [InlineData(new[] { 0, 1, 1, 2, 2, 3, 2, 3, 3, 6, 3 }, "Red", "0,0 1,1 2,2 3,3")]        // rising diagonal
        [InlineData(new[] { 6, 5, 5, 4, 4, 3, 4, 3, 3, 0, 3 }, "Red", "0,6 1,5 2,4 3,3")]        // falling diagonal
        [InlineData(new[] { 0, 1, 0, 1, 0, 1, 6, 1 }, "Green", "0,1 1,1 2,1 3,1")]              // the second player
        public void TwoPlayersFourInARowWinsInEveryDirection(int[] moves, string winner, string line)
        {
            Build();
            Game.StartVSHuman();
            Assert.Equal("Red’s Turn", Turn.text);
            Play(moves);

            Assert.Equal(winner + " Wins!", Turn.text);
            // WinningPieces has no fixed order, so both sides are sorted as strings.
            var pieces = Get<FIARBoard>(Game, "myBoard").WinningPieces.Select(p => p.row + "," + p.col).OrderBy(s => s);
            Assert.Equal(line.Split(' ').OrderBy(s => s), pieces);
            var checkers = Get<GameObject[,]>(Game, "CheckerObjects");
            // p[0] and p[2] are the row and column digits of "r,c". Each winning checker's
            // Animator must have received the Transition trigger.
            Assert.All(line.Split(' '), p => Assert.True(checkers[p[0] - '0', p[2] - '0'].GetComponent<Animator>().GetTrigger("Transition")));
            // The storage holds one checker per move.
            Assert.Equal(moves.Length, Game.CheckerStorage.transform.childCount);

            Click(6);                                // the board takes no more moves
            StandIn.Seconds(2f);
            Assert.Equal(moves.Length, Game.CheckerStorage.transform.childCount);
            Assert.True(VictoryHuman.activeSelf);
            Assert.Equal(winner + " Wins! - Play again?", Get<TMP_Text>(Game, "VictoryText1p").text);
            Assert.Equal(new[] { "won" }, victories);
            // A two-player game writes none of the win, loss or draw counters.
            Assert.Equal(0, Stat("FIAR_WINS") + Stat("FIAR_LOSSES") + Stat("FIAR_DRAWS"));
        }

        [Fact]
        public void AFullBoardWithoutALineIsADrawAndTheMenuWaitsForTheOnboarding()
        {
            // The onboarding manager uses the same key as the game. Because Build leaves the key
            // unset, the first run opens the onboarding instead of the menu.
            var onboarding = Make<OnboardingManager>(setup: o =>
            {
                Set(o, "onboardingPlayerPrefKey", "FIAR_Onboarded");
                Set(o, "OnboardingCanvas", UIObject("Onboarding"));
                Set(o, "OnboardingSteps", new List<OnboardingStep> { Make<OnboardingStep>() });
            });
            Build(seenOnboarding: false);            // the first run opens the onboarding
            Assert.False(MainMenu.activeSelf);
            onboarding.CloseOnboarding();            // saves the flag and sends "Onboarding_Close"
            Assert.True(MainMenu.activeSelf);

            Game.StartVSHuman();
            // These 42 drops fill all 7 × 6 slots without any four in a line.
            Play(0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 4, 2, 2, 2, 2, 2, 2, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4, 4, 5, 5, 5, 5, 5, 6, 6, 6, 6, 6, 6, 5);
            Assert.Equal("Draw", Turn.text);
            Assert.Equal(42, Game.CheckerStorage.transform.childCount);
            Assert.True(VictoryHuman.activeSelf);
            // A draw raises no victory event.
            Assert.Empty(victories);

            Game.ResetGame();                        // the checkers fall out and a new board starts
            StandIn.Seconds(2f);
            // Two seconds after the reset the storage is empty, and the next drop adds exactly one
            // checker.
            Assert.Equal(0, Game.CheckerStorage.transform.childCount);
            Play(3);
            Assert.Equal(1, Game.CheckerStorage.transform.childCount);
        }

        /// <summary>
        /// Each difficulty setter fixes the manager's MCTS_Iterations at the paired value.
        /// </summary>
        [Theory]
        [InlineData("Easy", 25)]
        [InlineData("Medium", 100)]
        [InlineData("Hard", 1000)]
        public void AgainstTheCPUEachMoveIsAnsweredAndTheResultGoesToTheStats(string difficulty, int iterations)
        {
            Build();
            Call(Game, "SetDifficulty" + difficulty);
            Game.StartVSCPU();
            Assert.Equal(iterations, Game.MCTS_Iterations);

            // The player always drops into the leftmost column with fewer than six checkers. After
            // round n, the storage holds 2n + 1 checkers if the game ended on the player's drop,
            // otherwise 2n + 2.
            for (int move = 0; !Game.hasGameFinished; move++)
            {
                var counts = Game.ColumnColliders.Select(c => c.CheckerCount).ToArray();
                Drop(Enumerable.Range(0, 7).First(c => counts[c] < 6));
                Assert.True(StandIn.Until(() => !Busy && (Game.hasGameFinished || PlayersTurn)));
                Assert.InRange(Game.CheckerStorage.transform.childCount, 2 * move + 1, 2 * move + 2);
            }
            // Gives the end-of-game display time to run before the stats and texts are read.
            StandIn.Seconds(3.5f);

            // Red is the human player. A Red win counts in FIAR_WINS, shows "Four in a Row" and
            // raises one victory event. A Green win counts as a loss and anything else as a draw,
            // neither with an event.
            var result = Turn.text == "Red Wins!" ? ("FIAR_WINS", "Four in a Row", 1) : Turn.text == "Green Wins!" ? ("FIAR_LOSSES", "You lost", 0) : ("FIAR_DRAWS", "Draw", 0);
            Assert.Equal(1, Stat(result.Item1));
            // Exactly one counter goes up per finished game.
            Assert.Equal(1, Stat("FIAR_WINS") + Stat("FIAR_LOSSES") + Stat("FIAR_DRAWS"));
            Assert.Equal(result.Item2, Headline.text);
            Assert.Equal($"Wins: {Stat("FIAR_WINS")} | Draws: {Stat("FIAR_DRAWS")} | Loss: {Stat("FIAR_LOSSES")}", StatsText.text);
            Assert.True(VictoryCPU.activeSelf);
            Assert.Equal(result.Item3, victories.Count);
        }

        [Fact]
        public void TheHintAndTheCPUBlockAnImmediateLoss()
        {
            Build();
            Game.SetDifficultyHard();
            Game.StartVSHuman();
            // Red holds rows 0 to 2 of column 0 and Green has two checkers in column 6, with Green
            // to move.
            Play(0, 6, 0, 6, 0);                     // red threatens to complete column 0

            Game.GetHint();
            Assert.True(StandIn.Until(() => Hint != null));
            // y = -0.5 is the bottom target of -3.5 raised by three checker sizes of 1, which is
            // row 3.
            Assert.Equal(new Vector3(-3, -0.5f, 0), Hint.transform.position);        // the next slot of column 0
            Assert.Equal(0.5f, Hint.GetComponent<SpriteRenderer>().color.a);

            Game.CPUOpponent = true;                 // the CPU takes over the second player's move
            Assert.True(StandIn.Until(() => PlayersTurn && !Busy));
            // A fourth checker in column 0 means the CPU dropped Green on top of Red's three, so
            // the game goes on.
            Assert.Equal(4, Game.ColumnColliders[0].CheckerCount);
            Assert.False(Game.hasGameFinished);
        }
    }
}
