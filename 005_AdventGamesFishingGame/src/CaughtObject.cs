/*
 * Holds one concrete catch: the catalog definition it came from, plus the rolled length and weight
 * that the journal and the notification compare with the records.
 */
namespace Advent.Games.FishingGame
{
    [System.Serializable]
    public class CaughtObject
    {
        public FishableObject caughtObject;
        public float length;
        public float weight;

        public CaughtObject(FishableObject caughtObject, float length, float weight)
        {
            this.caughtObject = caughtObject;
            this.length = length;
            this.weight = weight;
        }
    }
}
