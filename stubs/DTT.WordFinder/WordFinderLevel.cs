// Stand-in for the DTT Word Finder package's level asset: the words to hide and the grid they go in.
using System.Collections.Generic;
using UnityEngine;

namespace DTT.MiniGame.WordFinder
{
    [CreateAssetMenu(fileName = "WordFinderLevel", menuName = "DTT/Word Finder/Level")]
    public class WordFinderLevel : ScriptableObject
    {
        public List<string> words = new List<string>();
        public int width = 8;
        public int height = 8;
        [Tooltip("Words may also run diagonally.")]
        public bool diagonal;
        [Tooltip("Words may also run backwards.")]
        public bool reversed;
    }
}
