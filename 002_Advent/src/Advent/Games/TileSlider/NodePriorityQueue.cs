/*
 * Holds SolverNodes in a list laid out as a binary heap, so the node with the lowest estimated
 * cost is always at the front. Enqueue sifts a new node up and Dequeue sifts the moved last node
 * down, both in logarithmic time. Both use a single ordering rule, Before.
 */
using System.Collections.Generic;

namespace Advent.Games.TileSlider
{
    /// <summary>
    /// The solver's frontier: a binary min-heap on estimated cost (moves taken plus heuristic),
    /// ties going to the node closer to the solution.
    /// </summary>
    public class NodePriorityQueue
    {
        /// <summary>
        /// The children of index i are at 2i+1 and 2i+2, and every parent comes before or ties its
        /// children.
        /// </summary>
        private readonly List<SolverNode> heap = new List<SolverNode>();

        public void Enqueue(SolverNode node)
        {
            heap.Add(node);
            int i = heap.Count - 1;
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                // Sifting stops when the node is not strictly before its parent, so equal nodes do
                // not swap. The order among full ties is therefore not first-in-first-out.
                if (!Before(heap[i], heap[parent]))
                {
                    break;
                }
                Swap(i, parent);
                i = parent;
            }
        }

        /// <summary>
        /// The best node without removing it; null when empty.
        /// </summary>
        public SolverNode CheckQueue()
        {
            return heap.Count > 0 ? heap[0] : null;
        }

        public SolverNode Dequeue()
        {
            if (heap.Count == 0)
            {
                return null;
            }

            SolverNode best = heap[0];
            int last = heap.Count - 1;
            // The last node fills the root and then sinks. With a single node the list empties and
            // the loop below ends at once.
            heap[0] = heap[last];
            heap.RemoveAt(last);

            int i = 0;
            while (true)
            {
                int left = i * 2 + 1;
                int right = left + 1;
                int smallest = i;
                // The node swaps with whichever child comes first, which keeps both subtrees in
                // heap order.
                if (left < heap.Count && Before(heap[left], heap[smallest])) smallest = left;
                if (right < heap.Count && Before(heap[right], heap[smallest])) smallest = right;
                if (smallest == i)
                {
                    break;
                }
                Swap(i, smallest);
                i = smallest;
            }

            return best;
        }

        public int Count()
        {
            return heap.Count;
        }

        public void Clear()
        {
            heap.Clear();
        }

        /// <summary>
        /// Estimated cost decides first, then the smaller heuristic. For example, cost 10 with
        /// heuristic 4 comes before cost 10 with heuristic 6, because more of its cost is moves
        /// already taken. Full ties return false both ways.
        /// </summary>
        private static bool Before(SolverNode a, SolverNode b)
        {
            if (a.EstimatedCost != b.EstimatedCost)
            {
                return a.EstimatedCost < b.EstimatedCost;
            }
            return a.heuristic < b.heuristic;
        }

        private void Swap(int a, int b)
        {
            SolverNode t = heap[a];
            heap[a] = heap[b];
            heap[b] = t;
        }
    }
}
