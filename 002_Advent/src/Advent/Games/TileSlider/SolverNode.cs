using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.TileSlider
{
    /// <summary>
    /// One board state of the solver: cell i holds a tile number, the empty tile being the
    /// highest. The heuristic is the summed Manhattan distance of every tile but the empty one
    /// from its home cell, so 0 means solved.
    /// </summary>
    public class SolverNode
    {
        public int[] currentState;
        public int emptyTile;
        public int movesTaken;
        public List<int> pathTaken;
        public int heuristic;

        public SolverNode(int[] state, int emptyTileIndex, int movesTaken, List<int> pathTaken)
        {
            currentState = state;
            emptyTile = emptyTileIndex;
            this.movesTaken = movesTaken;
            this.pathTaken = pathTaken;
            heuristic = ManhattanDistance(state);
        }

        /// <summary>
        /// Cost estimate the frontier orders by: moves made plus the distance left.
        /// </summary>
        public int EstimatedCost
        {
            get { return movesTaken + heuristic; }
        }

        private static int ManhattanDistance(int[] state)
        {
            int rows = Mathf.RoundToInt(Mathf.Sqrt(state.Length));
            int empty = state.Length - 1;
            int distance = 0;

            for (int cell = 0; cell < state.Length; cell++)
            {
                int tile = state[cell];
                if (tile == empty)
                {
                    continue;
                }

                distance += Mathf.Abs(cell / rows - tile / rows) + Mathf.Abs(cell % rows - tile % rows);
            }

            return distance;
        }
    }
}
