/*
 * Tags an editor scene object as a level entry, holding its type key and three difficulty
 * frequencies, and converts its local position into level coordinates in which y grows downward.
 */
using UnityEngine;

namespace SkiGame
{
    public class LevelEncoderObject : MonoBehaviour
    {
        public bool parent;
        public float easyFreq = 1;
        public float mediumFreq = 1;
        public float hardFreq = 1;
        public string type;

        public string GetObjectData()
        {
            // Exports only x from 0 to 50 and y at or below 0; a local position of (12.34, -5.06)
            // gives [type|12.3,5.1|1,1,1] with default frequencies.
            if(transform.localPosition.x < 0 || transform.localPosition.x > 50 || transform.localPosition.y > 0)
            {
                return "";
            }
            return string.Format("[{0}|{1:F1},{2:F1}|{3},{4},{5}]", type, transform.localPosition.x, -1 * transform.localPosition.y, easyFreq, mediumFreq, hardFreq);
        }

        public LevelDataManager.LevelObjectNotation GetLONData()
        {
            return new LevelDataManager.LevelObjectNotation() { objectKey = type, position = new Vector2(transform.localPosition.x, transform.localPosition.y * -1), frequencyEasy = easyFreq, frequencyMedium = mediumFreq, frequencyHard = hardFreq };
        }
    }
}
