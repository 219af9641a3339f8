using System.Threading;

namespace FourInARow
{
    /// <summary>
    /// One search job for a worker thread (FIARGameManager.ExpandTree): the position to search,
    /// the tree grown from it, the iteration count, and the event set when it is done.
    /// </summary>
    public class MonteCarloSearchTree
    {
        public Field currentStateField;
        public Field simulatedStateField;
        public Node rootNode;
        public int nbIteration;
        public ManualResetEvent doneEvent;

        /// <summary>
        /// Keeps its own copy of the position, so the live board may change while it runs.
        /// </summary>
        public MonteCarloSearchTree(Field field, ManualResetEvent doneEvent, int iterations)
        {
            currentStateField = field.Clone();
            this.doneEvent = doneEvent;
            nbIteration = iterations;
        }
    }
}
