/*
 * Asset holding one game's settings. The number of piece options is not stored; it is taken from
 * how many sprites pieceTypes holds, so every piece index points into that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.Codebreaker
{
    [CreateAssetMenu(fileName = "CodebreakerConfig", menuName = "ScriptableObjects/CodebreakerConfig")]
    public class CodebreakerConfig : ScriptableObject
    {
        public List<Sprite> pieceTypes;

        public int maxOptions
        {
            get
            {
                return pieceTypes.Count;
            }
        }

        public int codeLength = 4; //4 possible pegs
        public int maxAttempts = 8; //8 attempts for the codebreaker
    }
}
