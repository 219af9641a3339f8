/*
 * Serializable record of a present type's name, sprite and point value.
 */
using UnityEngine;

namespace SkiGame
{
    [System.Serializable]
    public class PresentTypeData
    {
        public string name;
        public Sprite sprite;
        public int pointValue;
    }
}
