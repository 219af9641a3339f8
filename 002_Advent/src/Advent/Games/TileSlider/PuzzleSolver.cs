using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

// - Build a starter node root, and use it to track the path of our solver
// - Create new nodes as swaps are made to track paths that repeat earlier states 
// - Those same repeating nodes are added to an array management tree (the "Root" node arg), which
// 	will allow us to ignore these paths in the future, avoiding infinite looping issues
// 	and improving efficiency

// - ClearStates handles this by dumping options that repeat earlier states
// - This runs in our A* solver at the end of each cycle

namespace Advent.Games.TileSlider
{
public class PuzzleSolver : MonoBehaviour
{
	public Controller gameController;
	private static int[] solutionState;
	private int numberOfTiles;
	private NodePriorityQueue frontier;
	private ArrayTreeNode previousStateTree;

	// number of solver iterations
	private int checkCycles;
	// we need to track how many bad options we dumped to ensure accurate looping
	private int clearedStates;
	private Stopwatch timer;


	public int maxCycles;
	private Coroutine activeRoutine;
	/// <summary>
	/// A new Stopwatch per run keeps elapsed time from carrying over between solves.
	/// </summary>
	public void StartSolving(int numberOfRows, int[] currentMess)
	{
		timer = new Stopwatch();
		activeRoutine = StartCoroutine(AStarSolve(numberOfRows, currentMess));
	}

	public void CancelSolver()
	{
		// Nothing to stop if StartSolving was never called; activeRoutine is not cleared after
		// stopping.
		if (activeRoutine == null)
		{
			return;
		}
		UnityEngine.Debug.Log("Ending coroutine");
		StopCoroutine(activeRoutine);
	}

	// currentMess - game board to solve
	IEnumerator AStarSolve(int numberOfRows, int[] currentMess)
    {
		timer.Start();
		// Solved board is the identity permutation: cell i holds tile i, with the empty tile
		// (numberOfTiles - 1) last.
		solutionState = new int[currentMess.Length];
		for (int j = 0; j < solutionState.Length; j++)
		{
			solutionState[j] = j;
		}
		// Board is square, e.g. 4 rows gives 16 cells and empty tile value 15.
		numberOfTiles = numberOfRows * numberOfRows;

        // determine the empty piece's position on the solved grid - should be at the end
        int emptyPosition = 0;
        // The empty tile is the one carrying the highest value, numberOfTiles - 1.
        for (int i = 0; i < numberOfTiles; i++)
        {
            if(currentMess[i] == numberOfTiles - 1)
            {
                emptyPosition = i;
            }
        }
		List<int> pathTaken = new List<int>();

		// create node to track our frontier moves
		frontier = new NodePriorityQueue();
		// create the root tree for tracking our past states
		previousStateTree = new ArrayTreeNode(numberOfTiles);

        frontier.Enqueue(new SolverNode(currentMess, emptyPosition, 0, pathTaken));// first node queued in possible frontier

        // Taken before the loop so the datapoint reports the starting distance, not the final one.
        int initialHeuristic = frontier.CheckQueue().heuristic;
		SolverNode frontNode = frontier.CheckQueue();
		clearedStates = 0; // start over our tally with each execution
		checkCycles = 0;
        // maxCycles caps the search; hitting it hands null to the controller instead of a path.
        while (frontNode.heuristic != 0 && checkCycles < maxCycles)
        {
			checkCycles++;
            int pos = frontNode.emptyTile;
            // Row index is pos / numberOfRows, e.g. pos 5 on a 3x3 board is row 1, so a move up is
            // allowed.
            if (pos / numberOfRows > 0) // checks if position is not in the TOP - should satisfy a top/bottom check
            {
                SolverNode upper = ExpandFrontier(frontNode, pos - numberOfRows); // open spot = open spot - row size (to get above)
                if (upper != null)
                {
                    frontier.Enqueue(upper);
                    // Stops on the first generated child that is solved, without waiting for it to
                    // reach the queue front.
                    if (upper.heuristic == 0)
                    {
                        frontNode = upper;
                        break;
                    }
                }
            }
            if (pos / numberOfRows < numberOfRows - 1)
            {
                SolverNode lower = ExpandFrontier(frontNode, pos + numberOfRows); // open spot = open spot + row size (to get below)
                if (lower != null)
                {
                    frontier.Enqueue(lower);
                    if (lower.heuristic == 0)
                    {
                        frontNode = lower;
                        break;
                    }
                }

            }

            // Column index is pos % numberOfRows; column 0 has no left neighbour.
            if (pos % numberOfRows > 0) // checks if position is not at the LEFT - should satisfy a left/right check
            {
                SolverNode left = ExpandFrontier(frontNode, pos - 1); // open spot = open spot - 1 (to get left - values are just higher or lower)
                if (left != null)
                {
                    frontier.Enqueue(left);
                    if (left.heuristic == 0)
                    {
                        frontNode = left;
                        break;
                    }
                }

            }
            if (pos % numberOfRows < numberOfRows - 1)
            {
                SolverNode right = ExpandFrontier(frontNode, pos + 1); // open spot = open spot + 1 (to get right)
                if (right != null)
                {
                    frontier.Enqueue(right);
                    if (right.heuristic == 0)
                    {
						frontNode = right;
                        break;
                    }
                }
            }

            // Pops queue fronts whose board was already seen, so the next node expanded is a new
            // state.
            ClearStates(frontier, previousStateTree); // CHECK if states are loops
            frontNode = frontier.CheckQueue();
			
			// Yields every 500 cycles so a long search does not freeze the frame.
			if(checkCycles % 500 == 0){
				yield return null;
			}
        }
		timer.Stop();
		if(frontNode.heuristic == 0){
			DataTracker.CreateDatapoint((float) timer.Elapsed.TotalMilliseconds, checkCycles, initialHeuristic, frontier.Count(), frontNode.movesTaken);
			gameController.ExecuteAISolver(frontNode.pathTaken);
		}else{
			UnityEngine.Debug.Log("Hit loop cap");
			gameController.ExecuteAISolver(null);
		}
		frontier.Clear();

		yield return null;
	}

    public SolverNode ExpandFrontier(SolverNode previousNode, int nextSwap)
    {
        // Skips the move that would slide back the tile just moved, which would undo the previous
        // step.
        if (previousNode.pathTaken.Count > 0 && previousNode.currentState[nextSwap] == previousNode.pathTaken.LastOrDefault())
            return null;

		// Deep Copy of previous game state
        int[] copyOfCurrent = new int[previousNode.currentState.Length];
        System.Array.Copy(previousNode.currentState, copyOfCurrent, previousNode.currentState.Length);

		// Deep Copy of previous path
		List<int> copyOfPath = new List<int>(previousNode.pathTaken);
		// The path records tile numbers moved, not board positions.
		copyOfPath.Add(copyOfCurrent[nextSwap]);
        // swap
        copyOfCurrent[previousNode.emptyTile] = copyOfCurrent[nextSwap];
        // The vacated cell gets the empty tile's value, completing the swap.
        copyOfCurrent[nextSwap] = numberOfTiles - 1;

		// Return created node
        return new SolverNode(copyOfCurrent, nextSwap, previousNode.movesTaken + 1, copyOfPath);
	}

    public void ClearStates(NodePriorityQueue frontier, ArrayTreeNode root)
    {
		// The first call on an unseen front also records it in the tree; the loop ends there.
		while (root.DidBranchExist(0, frontier.CheckQueue().currentState))
        {
            // dump node with higher potential cost
            frontier.Dequeue();
            if(frontier.Count() <= 1)
            {
                UnityEngine.Debug.Log("HELP");
                UnityEngine.Debug.Log("Loops: " + checkCycles.ToString());
            }
            clearedStates++;
        }
    }

    public bool CheckSameArray(int[] A, int[] B)
    {
        if (A.Length != B.Length)
        {
            UnityEngine.Debug.Log("Problem here");
            return false; // shouldn't occur since we always take a copy off of existing states
        }
        for (int i = 0; i < A.Length; i++)
        {
            if (A[i] != B[i])
            {
                return false;
            }
        }
        return true;

    }
}
}
