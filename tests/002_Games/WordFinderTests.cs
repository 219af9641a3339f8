/*
 * Checks the Word Finder game built with the bundled easy and hard levels loaded from Resources.
 * Build steps one frame so Start sets up the grid and the placements. Spelled reads a placement
 * back out of the grid by stepping one cell at a time from start toward end, with the sign of each
 * axis difference giving the step. Because of that it works for horizontal, vertical, diagonal and
 * reversed words. The tests check the start-up level, the grid contents and how selections are
 * matched.
 */
using System.Linq;
using Advent.Games.WordFinder;
using DTT.MiniGame.WordFinder;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Games
{
    /// <summary>The Word Finder scene: the Advent game manager with the bundled easy and hard levels.</summary>
    public class WordFinderTests : GamesTest
    {
        static WordFinderLevel Easy => Resources.Load<WordFinderLevel>("WordFinder/EasyLevel");
        static WordFinderLevel Hard => Resources.Load<WordFinderLevel>("WordFinder/HardLevel");

        static AdventGameManager Build()
        {
            var game = Make<AdventGameManager>(setup: g => { Set(g, "easyLevel", Easy); Set(g, "hardLevel", Hard); });
            StandIn.Step();                          // Start opens the game
            return game;
        }

        static string Spelled(WordFinderManager game, WordFinderManager.WordPlacement p)
        {
            // For start (2,5) and end (2,1) the step is (0,-1), so the letters are read upward.
            var step = new Vector2Int(System.Math.Sign(p.end.x - p.start.x), System.Math.Sign(p.end.y - p.start.y));
            return new string(Enumerable.Range(0, p.word.Length).Select(i => game.Grid[p.start.x + step.x * i, p.start.y + step.y * i]).ToArray());
        }

        [Theory]
        [InlineData(null, false, 8)]
        [InlineData(0, false, 8)]
        [InlineData(1, true, 12)]
        public void TheGameStartsWithTheLevelOfTheSavedDifficulty(int? difficulty, bool hard, int size)
        {
            if (difficulty.HasValue) PlayerPrefs.SetInt(AdventGameManager.DifficultyKey, difficulty.Value);
            var game = Build();

            Assert.Equal(hard, game.IsHardDifficulty);
            Assert.Equal((hard ? Hard : Easy).words, game.CurrentLevel.words);
            Assert.Equal((size, size), (game.Grid.GetLength(0), game.Grid.GetLength(1)));
            Assert.Equal(game.CurrentLevel.words.Count, game.Placements.Count);
            foreach (var p in game.Placements)
            {
                Assert.Equal(p.word, Spelled(game, p));
                // Easy words run only right or down, along one row or one column. They are never
                // diagonal or reversed.
                if (!hard) Assert.True(p.end.x >= p.start.x && p.end.y >= p.start.y && (p.end.x == p.start.x || p.end.y == p.start.y));
            }
            // Every cell, filler included, must hold an uppercase letter.
            Assert.All(game.Grid.Cast<char>(), c => Assert.InRange(c, 'A', 'Z'));
        }

        [Fact]
        public void ASelectionFindsAWordOnceEitherWayRoundAndTheLastWordFinishesTheGame()
        {
            var game = Build();
            string finished = null;
            game.Finished += () => finished = "done";
            var first = game.Placements[0];

            // Each rejected selection leaves FoundWords unchanged. Only the reversed selection is
            // counted, and it is counted once.
            Assert.False(game.SelectWord(first.start, first.start + new Vector2Int(2, 1)));  // not a straight line
            var step = new Vector2Int(System.Math.Sign(first.end.x - first.start.x), System.Math.Sign(first.end.y - first.start.y));
            Assert.False(game.SelectWord(first.start, first.end - step));                   // one letter short
            Assert.True(game.SelectWord(first.end, first.start));                           // backwards
            Assert.False(game.SelectWord(first.start, first.end));                          // already found
            Assert.Equal(new[] { first.word }, game.FoundWords);

            // Finding the remaining words in order must set IsFinished and raise Finished exactly
            // at the last one.
            foreach (var p in game.Placements.Skip(1)) Assert.True(game.SelectWord(p.start, p.end));
            Assert.True(game.IsFinished);
            Assert.Equal("done", finished);
        }
    }
}
