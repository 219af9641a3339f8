/*
 * Plays the Memory Lights pad-memory game through its components. Build wires a GameController
 * with text and audio helpers, four pad buttons, a start button and a result modal, then runs one
 * frame. The test presses start, waits for the player's turn with StandIn.Until, and replays
 * Game.Moves by invoking each pad's click. It then checks the sequence length, the move delay, the
 * best streak stored in PlayerPrefs and the modal text after a wrong press.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using MemoryLights;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Games
{
    /// <summary>The Memory Lights scene: four pads, the start button, the texts, sounds and the result modal.</summary>
    public class MemoryLightsTests : GamesTest
    {
        GameController Game;
        MemoryLights_UIManager UI;
        ButtonController[] Pads;
        /// <summary>
        /// Each VictoryAnimationTriggered event adds one entry; the game ending with a wrong pad
        /// raises it.
        /// </summary>
        readonly List<string> victories = new List<string>();

        void Build()
        {
            Sfx();
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", e => victories.Add("won"));
            var start = UIObject("Start", null, typeof(Button)).GetComponent<Button>();
            Pads = new ButtonController[4];
            Game = Make<GameController>(setup: g =>
            {
                var text = g.gameObject.AddComponent<TextController>();
                text.MovesText = Text("Streak");
                text.watchText = UIObject("Watch");
                text.repeatText = UIObject("Repeat");
                var audio = g.gameObject.AddComponent<AudioController>();
                audio.ButtonAudio = Enumerable.Range(0, 4).Select(i => Clip("pad" + i)).ToArray();
                audio.WrongChoiceAudio = Clip("wrong");
                g.StartButton = start;
                // This is the PlayerPrefs key under which the best streak is kept, and the test
                // reads the same key.
                g.CurrentKey = "MemoryLights_BestStreak";
                for (int i = 0; i < 4; i++)
                    Pads[i] = Make<ButtonController>("Pad" + i, b => b.btn = b.gameObject.AddComponent<Button>(), null);
                g.Buttons = Pads;
                // The pads get their Images after the Buttons, while the controller's setup is
                // still running.
                foreach (var p in Pads) p.gameObject.AddComponent<Image>();
            });
            UI = Make<MemoryLights_UIManager>(setup: u => { u.GameController = Game; u.WinModal = UIObject("Win"); u.WinModalScoreText = Text("Score"); });
            StandIn.Step();
        }

        /// <summary>
        /// StandIn.Until reports whether the condition was met, and the assertion fails the test if
        /// the player's turn never comes.
        /// </summary>
        void WaitForPlayerTurn() => Assert.True(StandIn.Until(() => Game.State == GameState.PlayerTurn));

        void Press(int pad) => Pads[pad].btn.onClick.Invoke();

        void RepeatSequence()
        {
            // The moves are copied first, so a press that completes the round cannot change the
            // list while it is being iterated.
            foreach (int move in Game.Moves.ToList()) Press(move);
        }

        [Fact]
        public void TheSequenceGrowsEachRoundAWrongPadEndsTheGameAndTheBestStreakIsKept()
        {
            Build();
            Game.StartButton.onClick.Invoke();
            Assert.False(Game.StartButton.gameObject.activeSelf);
            // Pads are not interactable while the sequence plays.
            Assert.False(Pads[0].btn.interactable);  // the computer's turn
            WaitForPlayerTurn();
            Assert.Single(Game.Moves);
            Assert.True(Pads[0].btn.interactable);

            RepeatSequence();
            Assert.Equal("Streak: 01", Game.GetComponent<TextController>().MovesText.text);
            WaitForPlayerTurn();
            Assert.Equal(2, Game.Moves.Count);
            // The delay starts at 0.75 and shrinks by a factor of 0.95; by the second round it is
            // 0.75 × 0.95 × 0.95 ≈ 0.677.
            Assert.Equal(0.75f * 0.95f * 0.95f, Game.currentMoveDelay, 4); // each round plays faster
            RepeatSequence();
            WaitForPlayerTurn();
            Assert.Equal(3, Game.Moves.Count);

            Press(Game.Moves[0]);
            // Adding 1 modulo 4 always picks a different pad; for example, pad 3 becomes pad 0.
            Press((Game.Moves[1] + 1) % 4);          // wrong pad
            Assert.Equal(GameState.End, Game.State);
            // Losing clears the sequence and puts the delay back to its starting 0.75.
            Assert.Empty(Game.Moves);
            Assert.Equal(0.75f, Game.currentMoveDelay);
            Assert.Contains("wrong", StandIn.PlayedAudio);
            // Two completed rounds give a streak of 2, and it is stored as a float.
            Assert.Equal(2f, PlayerPrefs.GetFloat("MemoryLights_BestStreak"));
            Assert.Equal("Streak: 2  |  Best Streak: 2", UI.WinModalScoreText.text);
            Assert.Equal(new[] { "won" }, victories);

            UI.OnPlayAgain();                        // a shorter streak keeps the best
            Assert.True(Game.StartButton.gameObject.activeSelf);
            Game.StartButton.onClick.Invoke();
            WaitForPlayerTurn();
            // The second game is lost on its first press with a streak of 0, so the stored best of
            // 2 is kept.
            Press((Game.Moves[0] + 1) % 4);
            Assert.Equal(2f, PlayerPrefs.GetFloat("MemoryLights_BestStreak"));
            Assert.Equal("Streak: 0  |  Best Streak: 2", UI.WinModalScoreText.text);
        }
    }
}
