/*
 * Procedural helpers that build lists of LON records, either as random scatters or as straight
 * lines of rocks, while PrintLevel logs a list in the set text format. Start runs GenerateLevel
 * and prints the result. IsValidPosition enforces minimumDistance for the scattered snowflake
 * points.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace SkiGame
{
    public class LevelGenerator : MonoBehaviour
    {
        public string name = "SetOne";
        /// <summary>
        /// Minimum centre-to-centre distance between scattered points; a pair exactly this far
        /// apart is accepted.
        /// </summary>
        public float minimumDistance = 7;
        // Start is called before the first frame update
        void Start()
        {
            List<LON> random = GenerateLevel();
            PrintLevel(random);
        }

        public List<LON> GenerateLevel()
        {
            List<LON> result = new List<LON>();
            return result;
        }

        public List<LON> GenerateRandomPoints(int numberOfElements)
        {
            List<LON> result = new List<LON>();
            for (int i = 0; i < numberOfElements; i++)
            {
                // Integer arguments select Random.Range's int overload, whose maximum is
                // exclusive, so X is a whole number from 3 to 47 and Y from 0 to 15.
                float X = UnityEngine.Random.Range(3, 48);
                float Y = UnityEngine.Random.Range(0, 16);

                int count = 5;
                var valid = IsValidPosition(result, X, Y);
                while (!valid)
                {
                    X = UnityEngine.Random.Range(3, 48);
                    Y = UnityEngine.Random.Range(0, 16);
                    valid = IsValidPosition(result, X, Y);
                    // If the first draw and the five redraws that follow all collide, generation
                    // stops and returns the points placed so far, so the list can be shorter than
                    // numberOfElements.
                    if (count == 0)
                    {
                        return result;
                    }
                    count--;
                }
                result.Add(new LON(4, X, Y));

            }
            return result;
        }

        public List<LON> GenerateRandomPointsInArea(int numberOfElements, float minX, float maxX, float minY, float maxY)
        {
            List<LON> result = new List<LON>();
            for (int i = 0; i < numberOfElements; i++)
            {
                float X = UnityEngine.Random.Range(minX, maxX);
                float Y = UnityEngine.Random.Range(minY, maxY);

                // Float bounds use the float overload of Random.Range, while the type is an int
                // from 0 to 4; LON.Display prints types 0 and 3 as tree.
                result.Add(new LON(UnityEngine.Random.Range(0,5), X, Y));
                
            }
            return result;
        }

        public List<LON> GenerateParallelWall(int numberOfMiddleElements, float firstElementX)
        {
            List<LON> result = new List<LON>();
            result.Add(new LON(2, firstElementX, 15));
            result.Add(new LON(2, (firstElementX + 25), 0));

            // Middle points split the fixed 25-by-15 diagonal into equal steps: with 4 middle
            // elements and firstElementX 0 they land at (5,12), (10,9), (15,6) and (20,3). The two
            // end rocks are added first, so the list is not in positional order.
            float moveBy = (25f) / (1 + numberOfMiddleElements);
            float moveYBy = (15f) / (1 + numberOfMiddleElements);

            float currentX = firstElementX;
            float currentY = 15;
            for (int i = 0; i < numberOfMiddleElements; i++)
            {
                currentX = currentX + moveBy;
                currentY = currentY - moveYBy;
                result.Add(new LON(2, currentX, currentY));
            }

            return result;
        }

        public List<LON> GenerateWall(int numberOfMiddleElements, float firstX, float firstY, float finalX, float finalY)
        {
            List<LON> result = new List<LON>();
            result.Add(new LON(2, firstX, firstY));
            result.Add(new LON(2, finalX, finalY));

            float xDistance = finalX - firstX;
            // The same spacing works for any endpoints: 1 middle element from (0,0) to (10,4)
            // steps by (5,2) and adds (5,2), while 0 middle elements return just the two ends.
            float moveXBy = (xDistance) / (1 + numberOfMiddleElements);

            float yDistance = finalY - firstY;
            float moveYBy = (yDistance) / (1 + numberOfMiddleElements);

            float currentX = firstX;
            float currentY = firstY;
            for (int i = 0; i < numberOfMiddleElements; i++)
            {
                currentX = currentX + moveXBy;
                currentY = currentY + moveYBy;
                result.Add(new LON(2, currentX, currentY));
            }

            return result;
        }

        public bool IsValidPosition(List<LON> items, float x, float y)
        {
            foreach(LON item in items)
            {
                
                // Plain Euclidean distance checked against every existing point, so each call
                // costs time linear in the list size.
                if(Mathf.Sqrt(Mathf.Pow(item.x - x, 2) + Mathf.Pow(item.y - y, 2)) < minimumDistance)
                {
                    return false;
                }
            }
            return true;
        }

        public void PrintLevel(List<LON> items)
        {
            // Builds the same Set: and -LONS: layout that level files use, with one Display line
            // per item.
            string result = "Set: " + name + "\n-LONS:\n";
            foreach(LON item in items)
            {
                result += item.Display() + "\n";
            }
            Debug.Log(result);
        }
    }
}
