using UnityEngine;

namespace Advent.Games.TileSlider
{
    /// <summary>
    /// Records the statistics of each finished solver run to the log.
    /// </summary>
    public static class DataTracker
    {
        public static void CreateDatapoint(float elapsedMs, int cycles, int initialHeuristic, int frontierCount, int movesTaken)
        {
            Debug.Log(string.Format("Solver: {0:F1} ms, {1} cycles, initial heuristic {2}, frontier {3}, {4} moves",
                elapsedMs, cycles, initialHeuristic, frontierCount, movesTaken));
        }
    }
}
