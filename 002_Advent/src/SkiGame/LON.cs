/*
 * Plain data record for a generated level object, holding a numeric type, a position and three
 * difficulty spawn rates, and formatting itself in the bracketed line style used when printing a
 * level.
 */
using System;
using UnityEngine;

namespace SkiGame
{
    public class LON
    {
        public int objectType;
        public float x;
        public float y;
        public int easySpawnRate = 90;
        public int mediumSpawnRate = 90;
        public int hardSpawnRate = 90;

        public LON(int type, float X, float Y)
        {
            objectType = type;
            x = X;
            y = Y;
        }

        /// <summary>
        /// Only types 1, 2 and 4 get their own names, and any other value prints as tree; for
        /// example LON(2, 10, 3) returns "[rock|10,3|90,90,90]".
        /// </summary>
        public String Display()
        {
            string displayTypeToString;
            switch (objectType)
            {
                case 1:
                    displayTypeToString = "tree";
                    break;
                case 2:
                    displayTypeToString = "rock";
                    break;
                case 4:
                    displayTypeToString = "snowflake";
                    break;
                default:
                    displayTypeToString = "tree";
                    break;
            }

            return "[" + displayTypeToString + "|" + x.ToString() + "," + y.ToString() + "|" + easySpawnRate.ToString() + "," + mediumSpawnRate.ToString() + "," + hardSpawnRate.ToString() + "]";
        }
    }
}
