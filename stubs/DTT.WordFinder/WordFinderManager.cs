// Stand-in for the DTT Word Finder package's game manager: a small working word search. StartGame hides the level's
// words in rows, columns (and diagonals if the level allows), fills the other cells with random letters, and
// SelectWord checks a straight line of cells against the words not yet found.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DTT.MiniGame.WordFinder
{
    public class WordFinderManager : MonoBehaviour
    {
        /// <summary>Where a hidden word lies: its first and last cell (x = column, y = row from the top).</summary>
        public struct WordPlacement
        {
            public string word;
            public Vector2Int start;
            public Vector2Int end;
        }

        [SerializeField] private WordFinderLevel _level;
        [SerializeField] private bool _startOnStart = true;

        private readonly List<WordPlacement> _placements = new List<WordPlacement>();
        private readonly List<string> _foundWords = new List<string>();

        public WordFinderLevel CurrentLevel { get; private set; }
        /// <summary>The letters, indexed [x, y].</summary>
        public char[,] Grid { get; private set; }
        public IReadOnlyList<WordPlacement> Placements => _placements;
        public IReadOnlyList<string> FoundWords => _foundWords;
        public bool IsFinished { get; private set; }

        public event Action<string> WordFound;
        public event Action Finished;

        protected virtual void Start()
        {
            if (_startOnStart) StartGame();
        }

        public virtual void StartGame() => StartGame(_level);

        public void StartGame(WordFinderLevel level)
        {
            CurrentLevel = level;
            _foundWords.Clear();
            IsFinished = false;

            var words = level.words.Select(w => w.Trim().ToUpperInvariant()).Where(w => w.Length > 0)
                .OrderByDescending(w => w.Length).ToList();
            for (int attempt = 0; attempt < 100; attempt++)
                if (TryFill(level, words)) return;
            throw new InvalidOperationException("The words of level " + level.name + " do not fit its grid");
        }

        /// <summary>Selects the cells from start to end; true when they spell a word not found yet (either way round).</summary>
        public bool SelectWord(Vector2Int start, Vector2Int end)
        {
            if (Grid == null || IsFinished) return false;
            Vector2Int delta = end - start;
            if (delta.x != 0 && delta.y != 0 && Math.Abs(delta.x) != Math.Abs(delta.y)) return false;
            if (!Inside(start) || !Inside(end)) return false;

            int length = Math.Max(Math.Abs(delta.x), Math.Abs(delta.y)) + 1;
            var step = new Vector2Int(Math.Sign(delta.x), Math.Sign(delta.y));
            var letters = new char[length];
            for (int i = 0; i < length; i++) letters[i] = Grid[start.x + step.x * i, start.y + step.y * i];
            string forward = new string(letters);
            string backward = new string(letters.Reverse().ToArray());

            string word = _placements.Select(p => p.word).FirstOrDefault(w => (w == forward || w == backward) && !_foundWords.Contains(w));
            if (word == null) return false;

            _foundWords.Add(word);
            WordFound?.Invoke(word);
            if (_foundWords.Count == _placements.Count)
            {
                IsFinished = true;
                Finished?.Invoke();
            }
            return true;
        }

        bool Inside(Vector2Int c) => c.x >= 0 && c.y >= 0 && c.x < Grid.GetLength(0) && c.y < Grid.GetLength(1);

        bool TryFill(WordFinderLevel level, List<string> words)
        {
            Grid = new char[level.width, level.height];
            _placements.Clear();

            var directions = new List<Vector2Int> { new Vector2Int(1, 0), new Vector2Int(0, 1) };
            if (level.diagonal) directions.AddRange(new[] { new Vector2Int(1, 1), new Vector2Int(1, -1) });
            if (level.reversed) directions.AddRange(directions.Select(d => -d).ToList());

            foreach (string word in words)
            {
                bool placed = false;
                for (int tries = 0; tries < 200 && !placed; tries++)
                {
                    Vector2Int dir = directions[UnityEngine.Random.Range(0, directions.Count)];
                    var start = new Vector2Int(UnityEngine.Random.Range(0, level.width), UnityEngine.Random.Range(0, level.height));
                    Vector2Int end = start + dir * (word.Length - 1);
                    if (!Inside(end) || !Fits(word, start, dir)) continue;
                    for (int i = 0; i < word.Length; i++) Grid[start.x + dir.x * i, start.y + dir.y * i] = word[i];
                    _placements.Add(new WordPlacement { word = word, start = start, end = end });
                    placed = true;
                }
                if (!placed) return false;
            }

            for (int x = 0; x < level.width; x++)
                for (int y = 0; y < level.height; y++)
                    if (Grid[x, y] == '\0') Grid[x, y] = (char)('A' + UnityEngine.Random.Range(0, 26));
            return true;
        }

        bool Fits(string word, Vector2Int start, Vector2Int dir)
        {
            for (int i = 0; i < word.Length; i++)
            {
                char c = Grid[start.x + dir.x * i, start.y + dir.y * i];
                if (c != '\0' && c != word[i]) return false;
            }
            return true;
        }
    }
}
