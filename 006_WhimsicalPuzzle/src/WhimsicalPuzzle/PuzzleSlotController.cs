/*
 * Subtype with no members, told apart from other board slots by type checks.
 */
using UnityEngine;

namespace WhimsicalPuzzle
{
    public class PuzzleSlotController : Templates.Games.Puzzle.BoardSlotController
    {
    }
}
